using System;

namespace DorsaTia.Windows.Common.Engine.Hotkeys
{
    public class Hotkey
    {
        public Hotkey(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The shortcut as stored in the settings, e.g. "VK_CONTROL+VK_V".
        /// </summary>
        public string Name { get; private set; }
    }

    public class GlobalHotkeyEventArgs : EventArgs
    {
        public GlobalHotkeyEventArgs(Hotkey hotkey)
        {
            Hotkey = hotkey;
        }

        public Hotkey Hotkey { get; private set; }
    }
}
