using System;
using System.Windows.Forms;
using DorsaTia.Win.Common.Native;

namespace DorsaTia.Win.Common.Engine
{
    /// <summary>
    /// Hidden window for the clipboard viewer chain. It raises Changed for each clipboard change
    /// unless locked, passes the chain messages on to NextHandle, and raises Destroyed when its
    /// handle is destroyed.
    /// </summary>
    public class ClipboardViewerWindow : NativeWindow
    {
        private bool locked;

        public ClipboardViewerWindow()
        {
            this.CreateHandle(new CreateParams());
        }

        public event EventHandler Changed;

        public event EventHandler Destroyed;

        public IntPtr NextHandle { get; set; }

        public IntPtr CurrentHandle { get; set; }

        public void SetClipboardViewerLocked(bool locked)
        {
            this.locked = locked;
        }

        protected override void WndProc(ref Message m)
        {
            switch ((WinMessage)m.Msg)
            {
                case WinMessage.WM_DRAWCLIPBOARD:
                    if (!this.locked && this.Changed != null)
                    {
                        this.Changed(this, EventArgs.Empty);
                    }

                    NativeMethods.SendMessage(this.NextHandle, m.Msg, m.WParam, m.LParam);
                    break;
                case WinMessage.WM_CHANGECBCHAIN:
                    // The window after this one leaves the chain: its successor becomes ours.
                    if (m.WParam == this.NextHandle)
                    {
                        this.NextHandle = m.LParam;
                    }
                    else
                    {
                        NativeMethods.SendMessage(this.NextHandle, m.Msg, m.WParam, m.LParam);
                    }

                    break;
                case WinMessage.WM_DESTROY:
                    if (this.Destroyed != null)
                    {
                        this.Destroyed(this, EventArgs.Empty);
                    }

                    break;
            }

            base.WndProc(ref m);
        }
    }
}
