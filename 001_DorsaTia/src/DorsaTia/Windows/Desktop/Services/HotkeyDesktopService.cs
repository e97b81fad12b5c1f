/*
 * Wraps a lazily created HotkeyManager to register a single custom global hotkey and relay its
 * presses as GlobalHotkeyPressed, carrying the hotkey name. Presses that arrive within 500 ms of
 * the last relayed press are dropped. Registration failures are mapped to a HotkeyError and passed
 * to HandleHotkeyException instead of being rethrown. Every member quietly does nothing when the
 * manager could not be created.
 */
using System;
using System.Diagnostics;
using DorsaTia.Windows.Common.Engine.Hotkeys;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Services;

namespace DorsaTia.Windows.Desktop.Services
{
    public class HotkeyDesktopService : HotkeyServiceBase, IHotkeyService
    {
        /// <summary>
        /// Minimum gap, in milliseconds, between two relayed presses.
        /// </summary>
        private const int DoNotFireTwiceToQuicklyMilliseconds = 500;
        private HotkeyManager hotkeyManager;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first press always passes the time check.
        /// </summary>
        private DateTime lastFired;

        public override event EventHandler<string> GlobalHotkeyPressed;

        public override bool Enabled
        {
            // Reports false when no manager could be created.
            get => HotkeyManager?.Enabled ?? false;
            set
            {
                if (HotkeyManager == null) return;
                HotkeyManager.Enabled = value;
            }
        }

        public override void RegisterCustomGlobalHotkey(string shortcut)
        {
            HotkeyError hotkeyError;
            if (HotkeyManager == null) return;

            try
            {
                HotkeyManager.RegisterCustomGlobalHotkey(shortcut);
                // This line is reached only when the manager's registration did not throw, so the
                // press handler is attached only after a successful registration.
                HotkeyManager.GlobalHotkeyPressed += OnGlobalHotkeyPressed;
                base.RegisterCustomGlobalHotkey(shortcut);
            }
            catch (CustomHotkeyException ex)
            {
                // Starts at None, so any CustomHotkeyException subtype not tested below is
                // reported as None.
                hotkeyError = HotkeyError.None;

                if (ex is CustomHotkeyAlreadyRegisteredException)
                {
                    // Debug.Fail only acts in debug builds; release builds still map the exception
                    // to AlreadyRegistered.
                    Debug.Fail(ex.ToString());
                    hotkeyError = HotkeyError.AlreadyRegistered;
                }

                if (ex is CustomHotkeyRegistrationFailedException)
                    hotkeyError = HotkeyError.RegistrationFailed;

                if (ex is CustomHotkeyUnregistrationFailedException)
                    hotkeyError = HotkeyError.UnregistrationFailed;

                if (ex is CustomHotkeyInvalidNameException)
                    hotkeyError = HotkeyError.InvalidName;

                HandleHotkeyException(hotkeyError);
            }
        }

        public override void UnregisterCustomGlobalHotkey()
        {
            if (HotkeyManager == null) return;

            try
            {
                // The handler is detached before unregistering, so it is removed even if the
                // manager's unregistration throws.
                HotkeyManager.GlobalHotkeyPressed -= OnGlobalHotkeyPressed;
                HotkeyManager.UnregisterCustomGlobalHotkey();
                base.UnregisterCustomGlobalHotkey();
            }
            catch (CustomHotkeyException)
            {
                HandleHotkeyException(HotkeyError.UnregistrationFailed);
            }
        }

        public HotkeyManager HotkeyManager
        {
            get
            {
                // Creation happens on first access. If the constructor throws, the error is
                // reported and null is returned, and the next access tries again.
                if (this.hotkeyManager != null) return hotkeyManager;

                try
                {
                    hotkeyManager = new HotkeyManager {Enabled = true};
                }
                catch (Exception ex)
                {
                    BugHandler.ReportToAnalytics(ex);
                }

                return hotkeyManager;
            }
        }

        private void OnGlobalHotkeyPressed(object sender, GlobalHotkeyEventArgs args)
        {
            // Don't fire the event if the hotkey time framing constraints not matched
            if ((DateTime.UtcNow - lastFired).TotalMilliseconds < DoNotFireTwiceToQuicklyMilliseconds ||
                GlobalHotkeyPressed == null)
                return;

            lastFired = DateTime.UtcNow;
            GlobalHotkeyPressed?.Invoke(this, args.Hotkey.Name);
        }
    }
}
