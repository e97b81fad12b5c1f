using System;
using DorsaTia.AppBase;
using CoreApp = DorsaTia.Core.App;
using DorsaTia.Core.ViewModels;
using DorsaTia.Logic;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.MVC;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Xunit;

namespace DorsaTia.Tests
{
    /// <summary>
    /// The home view model as the Core App builds it. AppSetup and the setup base (WPF types)
    /// register the model factory and the view dispatcher; the test registers them in their place
    /// and does what HomeView does when its view model arrives.
    /// </summary>
    [Collection("Mvx")]
    public class HomeTests
    {
        private readonly Fake view, dispatcher;
        private readonly HomeViewModel home;
        private readonly DorsaTiaController controller;

        public HomeTests()
        {
            var app = new CoreApp();
            app.Initialize();
            Mvx.RegisterSingleton<ModelFactory>(() => new DorsaTiaModel(Fake.Create<IDorsaTiaSettings>(out _), Fake.Create<IClipboardManager>(out _),
                Fake.Create<IWindowManager>(out _), Fake.Create<IKeyboardHook>(out _), Fake.Create<IImageManager>(out _), new GoogleAnalyticsReporter(), "unused"));
            Mvx.RegisterSingleton(Fake.Create<IMvxViewDispatcher>(out dispatcher));
            home = (HomeViewModel)app.FindViewModelLocator().Load(typeof(HomeViewModel));
            controller = new DorsaTiaController(home.Model, new[] { Fake.Create<IDorsaTiaView>(out view) });
            // Like DorsaTiaView, the view asks the model to switch to the page it is shown on.
            view.Values["ShowViewAsync"] = (Func<object[], object>)(args => controller.ModelSwitchToPageAsync((DorsaTiaPage)args[0]));
        }

        [Fact]
        public void SettingTheCurrentPageSwitchesTheClipWindowToIt_EvenWhenItIsCurrentAlready()
        {
            home.CurrentPage = DorsaTiaPage.Favorites;
            home.CurrentPage = DorsaTiaPage.Favorites;

            Assert.Equal(DorsaTiaPage.Favorites, view.Last("SwitchToPage")[0]);
            Assert.Equal(2, view.Calls.FindAll(c => c.Name == "ShowViewAsync").Count);
        }

        [Theory]
        [InlineData(DorsaTiaPage.Clips, DorsaTiaPage.History)]
        [InlineData(DorsaTiaPage.Favorites, DorsaTiaPage.Favorites)]
        [InlineData(DorsaTiaPage.Folders, DorsaTiaPage.Timestamps)]
        [InlineData(DorsaTiaPage.Sync, DorsaTiaPage.Guids)]
        public void TheTraysPagesAreClipWindowPages(DorsaTiaPage trayPage, DorsaTiaPage clipWindowPage)
        {
            home.CurrentPage = trayPage;

            Assert.Equal(clipWindowPage, view.Last("SwitchToPage")[0]);
        }

        [Fact]
        public void OpenSettingsCommandShowsTheSettingsViewModel()
        {
            home.OpenSettingsCommand.Execute();

            Assert.Equal(typeof(SettingsViewModel), dispatcher.Last("ShowViewModel")[0]);
        }
    }
}
