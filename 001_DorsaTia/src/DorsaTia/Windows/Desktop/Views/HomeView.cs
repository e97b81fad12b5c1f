using System.Collections.Generic;
using DorsaTia.Core.ViewModels;
using DorsaTia.Logic.MVC;
using DorsaTia.UI.Wpf2D;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;

namespace DorsaTia.Windows.Desktop.Views
{
    /// <summary>
    /// The clip window as the home view: when its view model arrives, a controller joins the view
    /// model's model to this view. The options button opens the settings.
    /// </summary>
    public class HomeView : DorsaTia2DView, IMvxView
    {
        private IMvxViewModel viewModel;
        private DorsaTiaController controller;

        public HomeView()
        {
            OptionsRequested += (s, e) => (ViewModel as HomeViewModel)?.OpenSettingsCommand.Execute();
        }

        public IMvxViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                viewModel = value;
                DataContext = value;
                controller = new DorsaTiaController(((HomeViewModel)value).Model, new List<IDorsaTiaView> { this });
                LoadModelAsync();
            }
        }

        /// <summary>
        /// Loads the clips and patterns, then applies the stored settings to this view.
        /// </summary>
        private async void LoadModelAsync()
        {
            await controller.ModelLoadAsync();
            controller.ModelApplyConfigurationAsync();
        }
    }
}
