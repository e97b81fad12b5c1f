using System;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic;
using DorsaTia.Logic.MVC;
using MvvmCross.Core.ViewModels;

namespace DorsaTia.Core.ViewModels
{
    /// <summary>
    /// The clip window's view model. Its model comes from the registered ModelFactory; setting
    /// CurrentPage shows the views on that page, also when it is the current page already.
    /// </summary>
    public class HomeViewModel : MvxViewModel
    {
        private DorsaTiaPage currentPage;

        public HomeViewModel(ModelFactory modelFactory)
        {
            Model = modelFactory();
            OpenSettingsCommand = new MvxCommand(() => ShowViewModel<SettingsViewModel>());
        }

        public IDorsaTiaModel Model { get; private set; }

        public IMvxCommand OpenSettingsCommand { get; private set; }

        public DorsaTiaPage CurrentPage
        {
            get { return currentPage; }
            set
            {
                SetProperty(ref currentPage, value);
                ShowPage(value);
            }
        }

        private async void ShowPage(DorsaTiaPage page)
        {
            try
            {
                await Model.ShowViewsAsync(page);
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex);
            }
        }
    }
}
