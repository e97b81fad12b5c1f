/*
 * Turns system-wide hotkey presses into a .NET event: the class subclasses the window of a form
 * that is never shown, registers hotkeys against that window, and raises HotkeyFired with the id
 * when a WM_HOTKEY message arrives.
 */
using DorsaTia.Win.Common.Native;
using System.Windows.Forms;

namespace DorsaTia.Win.Common.Engine
{
    public class HotkeyManager : NativeWindow
    {
        private readonly Form hiddenForm;

        public HotkeyManager()
        {
            this.hiddenForm = new Form();
            // Attaching the form's handle routes that window's messages through WndProc below.
            this.AssignHandle(this.hiddenForm.Handle);
        }

        public event HotkeyHandler HotkeyFired;

        public bool RegisterHotKey(int hotkeyId, KeyModifiers modifiers, VirtualKeys virtualKeyCode)
        {
            return NativeMethods.RegisterHotKey32(
                this.Handle,
                hotkeyId,
                (uint)modifiers,
                (int)virtualKeyCode);
        }

        protected override void WndProc(ref Message m)
        {
            var message = (WinMessage)m.Msg;
            if (message == WinMessage.WM_HOTKEY)
            {
                // For WM_HOTKEY, WParam holds the id that was passed at registration.
                this.OnHotkeyFired(m.WParam.ToInt32());
            }

            base.WndProc(ref m);
        }

        private void OnHotkeyFired(int hotkeyId)
        {
            this.HotkeyFired?.Invoke(hotkeyId);
        }
    }
}
