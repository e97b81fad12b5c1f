/*
 * Exception types for the custom global hotkey. Each subclass only passes the shortcut text to the
 * base constructor, so callers tell failures apart by type alone.
 */
using System;

namespace DorsaTia.Windows.Common.Engine.Hotkeys
{
    /// <summary>
    /// Failures of the custom global hotkey; the message is the shortcut.
    /// </summary>
    public class CustomHotkeyException : Exception
    {
        public CustomHotkeyException(string shortcut) : base(shortcut) { }
    }

    /// <summary>
    /// HotkeyManager throws this type in two cases: when it already holds a hotkey, and when
    /// Windows reports the combination as taken.
    /// </summary>
    public class CustomHotkeyAlreadyRegisteredException : CustomHotkeyException
    {
        public CustomHotkeyAlreadyRegisteredException(string shortcut) : base(shortcut) { }
    }

    public class CustomHotkeyRegistrationFailedException : CustomHotkeyException
    {
        public CustomHotkeyRegistrationFailedException(string shortcut) : base(shortcut) { }
    }

    public class CustomHotkeyUnregistrationFailedException : CustomHotkeyException
    {
        public CustomHotkeyUnregistrationFailedException(string shortcut) : base(shortcut) { }
    }

    public class CustomHotkeyInvalidNameException : CustomHotkeyException
    {
        /// <summary>
        /// Thrown when TryParseShortcut rejects the text.
        /// </summary>
        public CustomHotkeyInvalidNameException(string shortcut) : base(shortcut) { }
    }
}
