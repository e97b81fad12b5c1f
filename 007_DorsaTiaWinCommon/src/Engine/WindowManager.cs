/*
 * Wraps a WindowHook: it re-raises the hook's foreground changes with itself as sender, returns
 * the last recorded process name, and can bring the last recorded window back to the foreground.
 */
using DorsaTia.Logic.Engine;
using DorsaTia.Win.Common.Native;

namespace DorsaTia.Win.Common.Engine
{
    public class WindowManager : IWindowManager
    {
        public WindowManager()
        {
            _windowHook = new WindowHook();
            _windowHook.ActiveWindowChanged += OnActiveWindowChanged;
        }

        public event ActiveAppChangedEventHandler ActiveAppChanged;

        public string GetLastActiveApp()
        {
            return _windowHook.LastActiveWindowName;
        }

        public void ReactivateLastActiveApp()
        {
            // Until a foreground change has been recorded, the handle is IntPtr.Zero.
            NativeMethods.SetForegroundWindow32(_windowHook.LastActiveWindowHandle);
        }

        private void OnActiveWindowChanged(object sender, ActiveAppChangedEventArgs e)
        {
            if(ActiveAppChanged != null)
            {
                ActiveAppChanged(this, e);
            }
        }

        private readonly WindowHook _windowHook;
    }
}
