using System.Collections.Generic;
using System.Windows;
using DorsaTia.Core.ViewModels;
using DorsaTia.Logic;
using DorsaTia.Logic.MVC;
using DorsaTia.UI.Wpf2D;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;

namespace DorsaTia.Windows.Desktop.Views
{
    /// <summary>
    /// The home view shows the clip window (WPF loads a XAML window of another assembly only into
    /// its own class, so it is held, not derived from): when its view model arrives, a controller
    /// joins the view model's model to the clip window. The options button opens the settings.
    /// </summary>
    public class HomeView : FrameworkElement, IMvxView
    {
        private readonly DorsaTia2DView clipWindow = new DorsaTia2DView();
        private IMvxViewModel viewModel;
        private DorsaTiaController controller;

        public HomeView()
        {
            clipWindow.OptionsRequested += (s, e) => (ViewModel as HomeViewModel)?.OpenSettingsCommand.Execute();
            // Shown with the shell window that hosts this view (tray, hotkeys).
            IsVisibleChanged += (s, e) => { if ((bool)e.NewValue) clipWindow.Show(); };
        }

        public IMvxViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                viewModel = value;
                clipWindow.DataContext = value;
                controller = new DorsaTiaController(((HomeViewModel)value).Model, new List<IDorsaTiaView> { clipWindow });
                LoadModelAsync();
                clipWindow.Show();
            }
        }

        /// <summary>
        /// Loads the clips and patterns, applies the stored settings to the clip window, starts
        /// watching the clipboard and shows every page.
        /// </summary>
        private async void LoadModelAsync()
        {
            await controller.ModelLoadAsync();
            controller.ModelApplyConfigurationAsync();
            controller.ModelSwitchClipboardMonitoring(true);
            await controller.ModelRefreshAsync(new List<DorsaTiaPage> { DorsaTiaPage.History, DorsaTiaPage.Favorites, DorsaTiaPage.Timestamps, DorsaTiaPage.Guids });
        }
    }
}
