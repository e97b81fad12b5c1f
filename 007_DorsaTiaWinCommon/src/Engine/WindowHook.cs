/*
 * Reports which window comes to the foreground in other processes. The constructor registers a
 * Windows event hook for the foreground event only, skipping this process's own windows. Each
 * event whose window is not on the ignore list stores that window's process name and handle, then
 * raises ActiveWindowChanged.
 */
using System;
using System.Collections.Generic;
using DorsaTia.Logic.Engine;
using DorsaTia.Win.Common.Native;

namespace DorsaTia.Win.Common.Engine
{
    public class WindowHook
    {
        private const uint EVENT_SYSTEM_FOREGROUND = 3;
        private const uint WINEVENT_SKIPOWNPROCESS = 2;

        /// <summary>
        /// Kept in a field so the delegate handed to native code stays alive while the hook can
        /// call it.
        /// </summary>
        private readonly WinEventCallback _callback;

        private readonly List<IntPtr> _ignoredHandles;

        public WindowHook()
        {
            _callback = WinEventCallback;
            _ignoredHandles = new List<IntPtr>();
            // With out-of-context flags, Windows delivers the callback on this thread through its
            // message loop.
            NativeMethods.SetWinEventHook(EVENT_SYSTEM_FOREGROUND, EVENT_SYSTEM_FOREGROUND, IntPtr.Zero, _callback, 0, 0, WINEVENT_SKIPOWNPROCESS);
        }

        public event ActiveAppChangedEventHandler ActiveWindowChanged;

        public string LastActiveWindowName
        {
            get;
            private set;
        }

        public IntPtr LastActiveWindowHandle
        {
            get;
            private set;
        }

        /// <summary>
        /// Events for these handles are dropped without updating the last window; the list accepts
        /// duplicates.
        /// </summary>
        public void AddIgnoredWindow(IntPtr ignoredWindowHandle)
        {
            _ignoredHandles.Add(ignoredWindowHandle);
        }

        private void WinEventCallback(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            if (_ignoredHandles.Contains(hWnd))
            {
                return;
            }

            // Name and handle are both updated before subscribers run, so handlers can read them
            // through the properties.
            LastActiveWindowName = NativeMethods.GetWindowProcessName32(hWnd);
            LastActiveWindowHandle = hWnd;
           
            if(ActiveWindowChanged != null)
            {
                ActiveWindowChanged(this, new ActiveAppChangedEventArgs(LastActiveWindowName, LastActiveWindowHandle));
            }
        }
    }
}
