using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Markup;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using Application = System.Windows.Application;
using IWin32Window = System.Windows.Interop.IWin32Window;

namespace App.Login
{
    public sealed partial class HotkeyWindow : DraggableWindow
    {
        /// <summary>
        /// Guards AfterLoaded, so services are resolved and handlers attached on the first
        /// activation only, not on every later one.
        /// </summary>
        private bool _isLoaded;
        private ISettingsService _iSettingsService;
        private IWindowService _windowService;
        private IHotkeyService _hotkeyService;
        private IKeyboardService _keyboardService;
        /// <summary>
        /// Zero until OnSourceInitialized. ShowAndActivate ignores calls while it is zero.
        /// </summary>
        private IntPtr _win32WindowHandle;
        /// <summary>
        /// Set in OnClosing and never cleared in this class. Once it is set, ShowAndActivate and
        /// HideOrReactivate do nothing.
        /// </summary>
        private bool _isClosing;

        /// <summary>
        /// A failure during construction goes to the application's handler and is not rethrown, so
        /// the caller still gets the window.
        /// </summary>
        public HotkeyWindow()
        {
            try
            {
                InitializeComponent();
                System.Windows.Forms.Application.EnableVisualStyles();
                Title = global::DorsaTia.Windows.Common.App.Common.Name;
            }
            catch (Exception ex)
            {
                ((Desktop.DesktopApp) Application.Current).HandleException(ex);
            }
        }

        public IntPtr GetWindowHandle()
        {
            return _win32WindowHandle;
        }

        public bool IsClosing()
        {
            return _isClosing;
        }

        /// <summary>
        /// True when any window of this application holds the foreground, not only this one.
        /// </summary>
        public static bool IsAppWindowActive() =>
            Application.Current.Windows.OfType<Window>()
                              .Any(w =>
                              {
                                  if (w == null) return false;
                                  return NativeMethods.GetForegroundWindow32() ==
                                         new WindowInteropHelper(w).Handle;
                              });

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            _win32WindowHandle = new WindowInteropHelper(this).Handle;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (_isLoaded) return;
            _isLoaded = true;
            AfterLoaded();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            _isClosing = true;
            base.OnClosing(e);
        }

        private void AfterLoaded()
        {
            try
            {
                _iSettingsService = Mvx.Resolve<ISettingsService>();
                _windowService = Mvx.Resolve<IWindowService>();
                _hotkeyService = Mvx.Resolve<IHotkeyService>();
                _hotkeyService.GlobalHotkeyPressed +=
                    (o, s) => { ShowAndActivate(); };
                _keyboardService = Mvx.Resolve<IKeyboardService>();
            }
            catch (MvxIoCResolveException ex)
            {
                // The error is reported without writing to file and then rethrown, so
                // SubscribeKeyboardEvents is never reached with unresolved services.
                BugHandler.Report(new DorsaTiaException("Error resolving services.", ex), writeToFile: false, sendToBugsense: true);
                throw;
            }
            SubscribeKeyboardEvents();
        }

        private void SubscribeKeyboardEvents()
        {
            // Handlers are attached at startup only when their option is on. The change events add
            // or remove them later.
            if (_iSettingsService.EnableTripleCtrl)
            {
                _keyboardService.CtrlTriplePressed += _keyboardService_CtrlTriplePressed;
            }
            _iSettingsService.EnableTripleCtrlChanged += _iSettingsService_EnableTripleCtrlChanged;
            if (_iSettingsService.EnableCtrlCHoldDown)
            {
                _keyboardService.CtrlCHoldDown += _keyboardService_CtrlCHoldDown;
            }
            _iSettingsService.EnableCtrlCHoldDownChanged += _iSettingsService_EnableCtrlCHoldDownChanged;
        }

        private void _keyboardService_CtrlTriplePressed(object sender, EventArgs e)
        {
            ToggleWindow();
        }

        private void _keyboardService_CtrlCHoldDown(object sender, EventArgs e)
        {
            ShowAndActivate();
        }

        public void ShowAndActivate()
        {
            if (IsClosing() || GetWindowHandle() == IntPtr.Zero) return;
            try
            {
                if (!IsVisible) Show();
                if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
                // Topmost lifts the window above other apps while it is shown. It is cleared again
                // afterwards unless StayOnTop is on.
                Topmost = true;
                NativeMethods.SetForegroundWindow32(GetWindowHandle());
                NativeMethods.SetActiveWindow(GetWindowHandle());
                NativeMethods.MakeTopmost(GetWindowHandle());
                // This blocks the UI thread for 50 ms before activating.
                Thread.Sleep(50);
                Activate();
                if (!_iSettingsService.StayOnTop)
                    Topmost = false;
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, writeToFile: true, sendToBugsense: true);
            }
        }

        public void HideOrReactivate()
        {
            if (IsClosing()) return;
            try
            {
                // The window is hidden only when it is off the taskbar and not kept on top.
                // Otherwise focus goes back to the last target app and the window stays.
                if (!_iSettingsService.HideFromTaskbar || _iSettingsService.StayOnTop)
                    _windowService.ReactivateLastTargetApp(null, false);
                else
                    Hide();
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, writeToFile: true, sendToBugsense: true);
            }
        }

        private void ToggleWindow()
        {
            if (IsAppWindowActive()) HideOrReactivate();
            else ShowAndActivate();
        }

        /// <summary>
        /// In the taskbar the window is minimized. Off it, HideWhenInactive minimizes it with the
        /// taskbar briefly switched on, and otherwise it is hidden.
        /// </summary>
        public void MinimizeOrHide()
        {
            if (ShowInTaskbar)
            {
                WindowState = WindowState.Minimized;
                return;
            }
            if (_iSettingsService.HideWhenInactive)
            {
                Title = string.Empty;
                // Taskbar display is on only for the minimize itself, so the window ends minimized
                // but still off the taskbar.
                ShowInTaskbar = true;
                WindowState = WindowState.Minimized;
                ShowInTaskbar = false;
                return;
            }
            Hide();
        }

        public bool IsWindowOnScreen()
        {
            // Bounds are truncated to int and used without DPI scaling. The result is true only
            // when the whole window fits inside one screen's working area.
            var values = Screen.AllScreens.Select(s => new Tuple<Screen, Rectangle>(s, new Rectangle((int) Left, (int) Top, (int) Width, (int) Height)));
            var strictlyContained = values
                .Where(v => v.Item1.WorkingArea.Contains(v.Item2))
                .Select(v => v.Item1);
            return strictlyContained.Any();
        }

        private void _iSettingsService_EnableTripleCtrlChanged(object sender,
            ValueChangedEventArgs<bool> e)
        {
            if (e.Value)
                _keyboardService.CtrlTriplePressed += _keyboardService_CtrlTriplePressed;
            else
                _keyboardService.CtrlTriplePressed -= _keyboardService_CtrlTriplePressed;
        }

        private void _iSettingsService_EnableCtrlCHoldDownChanged(object sender,
            ValueChangedEventArgs<bool> e)
        {
            if (e.Value)
                _keyboardService.CtrlCHoldDown += _keyboardService_CtrlCHoldDown;
            else
                _keyboardService.CtrlCHoldDown -= _keyboardService_CtrlCHoldDown;
        }
    }
}
