using DorsaTia.Core.Services;
using MvvmCross.Core.ViewModels;

namespace DorsaTia.Core.ViewModels
{
    /// <summary>
    /// The settings dialog's controls bind to Settings and AutoStart (e.g. Settings.StayOnTop,
    /// AutoStart.IsEnabled); the two layout radio buttons bind to UiTypeDefault and UiTypeMini.
    /// </summary>
    public class SettingsViewModel : MvxViewModel
    {
        public SettingsViewModel(ISettingsService settings, IAutoStartService autoStart)
        {
            Settings = settings;
            AutoStart = autoStart;
        }

        public ISettingsService Settings { get; private set; }
        public IAutoStartService AutoStart { get; private set; }

        public bool UiTypeDefault
        {
            get { return Settings.DesktopUi == DesktopUi.Default; }
            set { if (value) Settings.DesktopUi = DesktopUi.Default; }
        }

        public bool UiTypeMini
        {
            get { return Settings.DesktopUi == DesktopUi.Mini; }
            set { if (value) Settings.DesktopUi = DesktopUi.Mini; }
        }
    }
}
