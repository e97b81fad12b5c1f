/*
 * Raises GlobalHotkeyPressed with a string, registers or unregisters a custom global shortcut, and
 * is switched by Enabled.
 */
using System;

namespace DorsaTia.Core.Services
{
    public interface IHotkeyService
    {
        event EventHandler<string> GlobalHotkeyPressed;

        bool Enabled { get; set; }

        void RegisterCustomGlobalHotkey(string shortcut);
        void UnregisterCustomGlobalHotkey();
    }
}
