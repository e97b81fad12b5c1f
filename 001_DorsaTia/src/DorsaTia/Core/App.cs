using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace DorsaTia.Core
{
    /// <summary>
    /// Registers the program's services (every class named ...Service, against its interfaces,
    /// built on first use) and the database, and starts with the home view model.
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();
            Mvx.RegisterSingleton<ILocalDatabase>(Mvx.IocConstruct<LocalDatabase>);
            RegisterAppStart<HomeViewModel>();
        }

        public void MountMainDatabase()
        {
            Mvx.Resolve<ILocalDatabase>().Mount();
        }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new DorsaTiaViewModelLocator();
        }
    }
}
