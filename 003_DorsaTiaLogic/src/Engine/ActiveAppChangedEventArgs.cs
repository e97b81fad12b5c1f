/*
 * Event data holding a window name and a window handle, both set once by the constructor; the
 * private setters leave them read-only to handlers.
 */
using System;

namespace DorsaTia.Logic.Engine
{
    public class ActiveAppChangedEventArgs : EventArgs
    {
        string windowName;
        IntPtr windowHandle;

        public ActiveAppChangedEventArgs(string windowName, IntPtr windowHandle)
        {
            WindowName = windowName;
            WindowHandle = windowHandle;
        }

        public string WindowName
        {
            get { return windowName; }
            private set { windowName = value; }
        }

        public IntPtr WindowHandle
        {
            get { return windowHandle; }
            private set { windowHandle = value; }
        }
    }
}
