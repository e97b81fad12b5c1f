using System.Collections.Generic;
using System.Windows;
using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels;
using DorsaTia.Logic;
using DorsaTia.Logic.MVC;
using DorsaTia.UI.Wpf2D;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace DorsaTia.Windows.Desktop.Views
{
    /// <summary>
    /// The home view shows the clip window (WPF loads a XAML window of another assembly only into
    /// its own class, so it is held, not derived from): when its view model arrives, a controller
    /// joins the view model's model to the clip window. The options button opens the settings.
    /// The shell window that hosts this view shows nothing of its own: showing or hiding it shows
    /// or hides the clip window, and the two share one set of bounds.
    /// </summary>
    public class HomeView : FrameworkElement, IMvxView
    {
        private readonly DorsaTia2DView clipWindow = new DorsaTia2DView();
        private IMvxViewModel viewModel;
        private DorsaTiaController controller;
        private bool takingBounds;

        public HomeView()
        {
            clipWindow.OptionsRequested += (s, e) => (ViewModel as HomeViewModel)?.OpenSettingsCommand.Execute();
            IsVisibleChanged += (s, e) => { if ((bool)e.NewValue) clipWindow.Show(); else clipWindow.Hide(); };
            // A clip window that hid itself (Esc, its close button) hides the shell window too, so the
            // next hotkey, triple Ctrl or tray click finds the program hidden and shows it again.
            clipWindow.IsVisibleChanged += (s, e) => { if (!(bool)e.NewValue) (Parent as Window)?.Hide(); };
            clipWindow.LocationChanged += (s, e) => SaveBounds();
            clipWindow.SizeChanged += (s, e) => SaveBounds();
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
            }
        }

        /// <summary>
        /// Shows the clip window and brings it forward, also after it hid itself.
        /// </summary>
        public void ActivateClipWindow()
        {
            clipWindow.BringToFrontAsync(DorsaTiaPage.Unchanged);
        }

        /// <summary>
        /// Gives the clip window the bounds of the shell window.
        /// </summary>
        public void TakeBounds(Window shell)
        {
            takingBounds = true;
            clipWindow.Left = shell.Left;
            clipWindow.Top = shell.Top;
            clipWindow.Width = shell.Width;
            clipWindow.Height = shell.Height;
            takingBounds = false;
        }

        /// <summary>
        /// The clip window's own moves and resizes (not minimized or maximized) become the shell
        /// window's bounds, which it saves.
        /// </summary>
        private void SaveBounds()
        {
            var shell = Parent as App.Desktop.ShellWindow;
            if (takingBounds || shell == null || clipWindow.WindowState != WindowState.Normal)
            {
                return;
            }

            shell.Left = clipWindow.Left;
            shell.Top = clipWindow.Top;
            shell.Width = clipWindow.Width;
            shell.Height = clipWindow.Height;
            shell.SaveWindowBounds();
        }

        /// <summary>
        /// Loads the clips and patterns, applies the stored settings to the clip window (always on
        /// top and hide from taskbar as the settings service holds them, now and on each change),
        /// starts watching the clipboard and shows every page.
        /// </summary>
        private async void LoadModelAsync()
        {
            await controller.ModelLoadAsync();
            controller.ModelApplyConfigurationAsync();
            var settings = Mvx.Resolve<ISettingsService>();
            controller.ModelSetStayOnTop(settings.StayOnTop);
            controller.ModelSetWindowMode(!settings.HideFromTaskbar);
            settings.StayOnTopChanged += (s, e) => controller.ModelSetStayOnTop(e.Value);
            settings.HideFromTaskbarChanged += (s, e) => controller.ModelSetWindowMode(!e.Value);
            controller.ModelSwitchClipboardMonitoring(true);
            await controller.ModelRefreshAsync(new List<DorsaTiaPage> { DorsaTiaPage.History, DorsaTiaPage.Favorites, DorsaTiaPage.Timestamps, DorsaTiaPage.Guids });
        }
    }
}
