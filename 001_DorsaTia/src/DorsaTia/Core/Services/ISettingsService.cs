/*
 * App settings: window behavior flags, the desktop UI mode, the custom hotkey and time server,
 * window geometry for the full and mini layouts with read-only defaults and minimums, usage
 * counters, reminder markers, and Dropbox and Facebook credentials with their check flags.
 */
using System;

namespace DorsaTia.Core.Services
{
    public interface ISettingsService
    {
        /// <summary>
        /// The interface declares change events for only eight settings, each carrying a
        /// ValueChangedEventArgs of that setting's type; the other settings have no event here.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<bool>> StayOnTopChanged;
        event EventHandler<ValueChangedEventArgs<bool>> HideFromTaskbarChanged;
        event EventHandler<ValueChangedEventArgs<bool>> EnableTripleCtrlChanged;
        event EventHandler<ValueChangedEventArgs<bool>> EnableCtrlCHoldDownChanged;
        event EventHandler<ValueChangedEventArgs<bool>> ExpandOnMouseHoverChanged;
        event EventHandler<ValueChangedEventArgs<bool>> PopupOnMouseHoverChanged;
        event EventHandler<ValueChangedEventArgs<DesktopUi>> DesktopUiChanged;
        event EventHandler<ValueChangedEventArgs<string>> CustomGlobalHotkeyChanged;

        bool StayOnTop { get; set; }
        bool HideFromTaskbar { get; set; }
        bool HideWhenInactive { get; set; }
        bool StartMinimized { get; set; }
        bool EnableTripleCtrl { get; set; }
        bool EnableCtrlCHoldDown { get; set; }
        bool ShowTooltips { get; set; }
        bool ShowSplash { get; set; }
        bool ExpandOnMouseHover { get; set; }
        bool PopupOnMouseHover { get; set; }
        DesktopUi DesktopUi { get; set; }
        /// <summary>
        /// HotkeyServiceBase sets this to the registered shortcut and to an empty string on
        /// unregister.
        /// </summary>
        string CustomGlobalHotkey { get; set; }
        string TimeServer { get; set; }

        /// <summary>
        /// The Mini variants hold the same four values for the mini layout.
        /// </summary>
        double DesktopLeft { get; set; }
        double DesktopTop { get; set; }
        double DesktopWidth { get; set; }
        double DesktopHeight { get; set; }
        double DesktopLeftMini { get; set; }
        double DesktopTopMini { get; set; }
        double DesktopWidthMini { get; set; }
        double DesktopHeightMini { get; set; }
        /// <summary>
        /// Defaults and minimums are read-only; the full layout has position and size defaults, the
        /// mini layout size defaults only.
        /// </summary>
        double DesktopLeftDefault { get; }
        double DesktopTopDefault { get; }
        double DesktopWidthDefault { get; }
        double DesktopHeightDefault { get; }
        double DesktopWidthMiniDefault { get; }
        double DesktopHeightMiniDefault { get; }
        double DesktopMinWidthDefault { get; }
        double DesktopMinHeightDefault { get; }
        double DesktopMinWidthMiniDefault { get; }
        double DesktopMinHeightMiniDefault { get; }

        int ClipsUsed { get; set; }
        int SecondsSaved { get; set; }
        int LastHighlightReminder { get; set; }
        int LastDialogReminder { get; set; }

        string DropboxToken { get; set; }
        string DropboxSecret { get; set; }

        string FacebookAccessToken { get; set; }
        string FacebookName { get; set; }
        /// <summary>
        /// The three check times are read-only here, so this interface offers no way to set them
        /// directly.
        /// </summary>
        DateTime FacebookAccessTokenCheckTime { get; }
        bool FacebookLikeCheck { get; set; }
        DateTime FacebookLikeCheckTime { get; }
        bool FacebookShareCheck { get; set; }
        DateTime FacebookShareCheckTime { get; }
    }
}
