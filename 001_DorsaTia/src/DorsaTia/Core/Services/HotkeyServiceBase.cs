using System;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using MvvmCross.Platform;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// The hotkey that registered last is kept in the settings, where the tray menu shows it.
    /// </summary>
    public abstract class HotkeyServiceBase
    {
        public abstract event EventHandler<string> GlobalHotkeyPressed;

        public abstract bool Enabled { get; set; }

        public virtual void RegisterCustomGlobalHotkey(string shortcut)
        {
            Mvx.Resolve<ISettingsService>().CustomGlobalHotkey = shortcut;
        }

        public virtual void UnregisterCustomGlobalHotkey()
        {
            Mvx.Resolve<ISettingsService>().CustomGlobalHotkey = string.Empty;
        }

        protected void HandleHotkeyException(HotkeyError hotkeyError)
        {
            BugHandler.ReportToAnalytics(new DorsaTiaException("Global hotkey: " + hotkeyError), "Hotkey", true);
        }
    }
}
