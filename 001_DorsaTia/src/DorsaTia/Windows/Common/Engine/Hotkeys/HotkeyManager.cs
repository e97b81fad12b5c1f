/*
 * Lets the program hold one custom global hotkey. Registering parses the text into modifier flags
 * and a key, registers them with the native hotkey window under a fixed id, and records the
 * shortcut only after that succeeds. A new registration needs UnregisterCustomGlobalHotkey first.
 * Native presses arrive through OnHotkeyFired, which passes them on only when they match the
 * recorded hotkey.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DorsaTia.Win.Common.Native;
using NativeHotkeyManager = DorsaTia.Win.Common.Engine.HotkeyManager;

namespace DorsaTia.Windows.Common.Engine.Hotkeys
{
    /// <summary>
    /// The one custom global hotkey, given as text such as "VK_CONTROL+VK_V", registered through
    /// the native hotkey window. Presses are raised only while Enabled.
    /// </summary>
    public class HotkeyManager
    {
        /// <summary>
        /// The same id is used for registering, for unregistering, and for filtering fired presses.
        /// </summary>
        private const int CustomHotkeyId = 1;
        private const int ErrorHotkeyAlreadyRegistered = 1409;

        private readonly NativeHotkeyManager nativeHotkeyManager;
        /// <summary>
        /// Null means no hotkey is held. It becomes non-null only after a successful native
        /// registration.
        /// </summary>
        private Hotkey customHotkey;

        public HotkeyManager()
        {
            nativeHotkeyManager = new NativeHotkeyManager();
            nativeHotkeyManager.HotkeyFired += OnHotkeyFired;
        }

        public event EventHandler<GlobalHotkeyEventArgs> GlobalHotkeyPressed;

        public bool Enabled { get; set; }

        public void RegisterCustomGlobalHotkey(string shortcut)
        {
            KeyModifiers modifiers;
            Keys key;
            // Parsing comes first, so malformed text is reported as an invalid name even while a
            // hotkey is held.
            if (!TryParseShortcut(shortcut, out modifiers, out key))
                throw new CustomHotkeyInvalidNameException(shortcut);

            // This reports the hotkey already held, not the new shortcut.
            if (customHotkey != null)
                throw new CustomHotkeyAlreadyRegisteredException(customHotkey.Name);

            // The Keys value is passed on as its numeric virtual-key code.
            if (!nativeHotkeyManager.RegisterHotKey(CustomHotkeyId, modifiers, (VirtualKeys)key))
            {
                // Another program holding the same combination gives ERROR_HOTKEY_ALREADY_REGISTERED.
                if (Marshal.GetLastWin32Error() == ErrorHotkeyAlreadyRegistered)
                    throw new CustomHotkeyAlreadyRegisteredException(shortcut);
                throw new CustomHotkeyRegistrationFailedException(shortcut);
            }

            // Set only on success, so any exception above leaves the state unchanged.
            customHotkey = new Hotkey(shortcut);
        }

        public void UnregisterCustomGlobalHotkey()
        {
            // Calling this with nothing registered does nothing.
            if (customHotkey == null)
                return;

            if (!UnregisterHotKey(nativeHotkeyManager.Handle, CustomHotkeyId))
                throw new CustomHotkeyUnregistrationFailedException(customHotkey.Name);

            // If unregistering fails, the hotkey stays recorded.
            customHotkey = null;
        }

        /// <summary>
        /// Parts are joined by '+' or ','; "VK_" and underscores are ignored, so "VK_CONTROL+VK_NUMPAD_1"
        /// and HotkeyControl's "Control, Shift+V" both parse. Exactly one part must be a key that is
        /// not a modifier.
        /// </summary>
        public static bool TryParseShortcut(string shortcut, out KeyModifiers modifiers, out Keys key)
        {
            modifiers = KeyModifiers.None;
            key = Keys.None;
            if (string.IsNullOrWhiteSpace(shortcut))
                return false;

            // "VK_CONTROL+VK_NUMPAD_1" splits into CONTROL, which sets Control, and NUMPAD1, which
            // parses to Keys.NumPad1. Empty parts such as those in "Ctrl,,V" fail later on length.
            foreach (var part in shortcut.Split('+', ','))
            {
                // "VK_" is removed before the underscores, so "VK_" prefixes are recognised before
                // splitting them apart.
                var name = part.Trim().ToUpperInvariant().Replace("VK_", string.Empty).Replace("_", string.Empty);
                switch (name)
                {
                    case "CONTROL": case "LCONTROL": case "RCONTROL": case "CTRL": modifiers |= KeyModifiers.Control; continue;
                    case "MENU": case "LMENU": case "RMENU": case "ALT": modifiers |= KeyModifiers.Alt; continue;
                    case "SHIFT": case "LSHIFT": case "RSHIFT": modifiers |= KeyModifiers.Shift; continue;
                    case "LWIN": case "RWIN": case "WINDOWS": modifiers |= KeyModifiers.Windows; continue;
                }

                // Keys names digits D0 to D9, so "1" becomes "D1".
                if (name.Length == 1 && char.IsDigit(name[0]))
                    name = "D" + name;

                Keys parsed;
                // Rejects a second non-modifier key, an empty part, numeric text such as "65"
                // (which Enum.TryParse would otherwise accept as a raw value), unknown names and
                // None.
                if (key != Keys.None || name.Length == 0 || char.IsDigit(name[0]) || !Enum.TryParse(name, true, out parsed) || parsed == Keys.None)
                    return false;
                key = parsed;
            }

            // Modifiers alone, such as "Ctrl+Shift", return false. A key with no modifiers is
            // accepted.
            return key != Keys.None;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private void OnHotkeyFired(int hotkeyId)
        {
            // Presses are dropped while disabled, for other ids, and once the hotkey is
            // unregistered.
            if (!Enabled || hotkeyId != CustomHotkeyId || customHotkey == null)
                return;

            GlobalHotkeyPressed?.Invoke(this, new GlobalHotkeyEventArgs(customHotkey));
        }
    }
}
