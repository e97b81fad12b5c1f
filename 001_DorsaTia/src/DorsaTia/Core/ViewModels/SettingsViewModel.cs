using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels.Social;
using MvvmCross.Core.ViewModels;

namespace DorsaTia.Core.ViewModels
{
    /// <summary>
    /// The settings dialog's controls bind to Settings and AutoStart (e.g. Settings.StayOnTop,
    /// AutoStart.IsEnabled); the two layout radio buttons bind to UiTypeDefault and UiTypeMini, the
    /// hotkey control to CustomGlobalHotkey. The licensing tab's button shows the licence screen,
    /// the Facebook panel's button the Facebook share.
    /// </summary>
    public class SettingsViewModel : MvxViewModel
    {
        private readonly IHotkeyService hotkeys;

        public SettingsViewModel(ISettingsService settings, IAutoStartService autoStart, IHotkeyService hotkeys)
        {
            Settings = settings;
            AutoStart = autoStart;
            this.hotkeys = hotkeys;
            OpenLicenseCommand = new MvxCommand(() => ShowViewModel<LicenseViewModel>());
            ShareOnFacebookCommand = new MvxCommand(() => ShowViewModel<FacebookShareViewModel>());
        }

        public ISettingsService Settings { get; private set; }
        public IAutoStartService AutoStart { get; private set; }

        public IMvxCommand OpenLicenseCommand { get; private set; }
        public IMvxCommand ShareOnFacebookCommand { get; private set; }

        public bool UiTypeDefault
        {
            get { return Settings.DesktopUi == DesktopUi.Default; }
            set { if (value) Settings.DesktopUi = DesktopUi.Default; }
        }

        /// <summary>
        /// Setting it registers the new global hotkey in place of the old one; the service saves it.
        /// </summary>
        public string CustomGlobalHotkey
        {
            get { return Settings.CustomGlobalHotkey; }
            set
            {
                hotkeys.UnregisterCustomGlobalHotkey();
                hotkeys.RegisterCustomGlobalHotkey(value);
            }
        }

        public bool UiTypeMini
        {
            get { return Settings.DesktopUi == DesktopUi.Mini; }
            set { if (value) Settings.DesktopUi = DesktopUi.Mini; }
        }
    }
}
