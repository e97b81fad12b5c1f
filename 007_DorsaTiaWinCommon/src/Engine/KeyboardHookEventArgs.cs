/*
 * Carries the key of a keyboard hook event, together with the Alt, Control and Shift state read
 * when the object is built.
 */
using System.Windows.Forms;

namespace DorsaTia.Win.Common.Engine
{
    public class KeyboardHookEventArgs
    {
        /// <summary>
        /// Control.ModifierKeys reports the modifier state at construction, so the flags reflect
        /// the moment the event is raised.
        /// </summary>
        public KeyboardHookEventArgs(uint keyCode)
        {
            Key = (Keys)keyCode;
            Alt = (System.Windows.Forms.Control.ModifierKeys & Keys.Alt) != 0;
            Control = (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0;
            Shift = (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0;
        }

        /// <summary>
        /// Sets only VirtualKey; Key and the modifier flags keep their defaults.
        /// </summary>
        public KeyboardHookEventArgs(int virtualKey)
        {
            VirtualKey = virtualKey;
        }

        public Keys Key;
        public bool Alt;
        public bool Control;
        public bool Shift;

        public int VirtualKey;
    }
}
