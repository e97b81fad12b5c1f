/*
 * Runs the main shell window: it shows, hides, minimizes or brings itself forward in response to
 * global hotkeys and keyboard gestures, according to user settings. Services are resolved from the
 * Mvx container on the first activation, and only then are the hotkey and keyboard handlers
 * attached. The settings' change events keep the keyboard subscriptions in step with the current
 * setting values. BringToFront combines Win32 foreground calls with the WPF Topmost and Activate
 * settings, and errors in it are sent to the reporting service.
 */
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using JanZeman.Com.Generic.System.Threading.Tasks;
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace Shell
{
    public sealed partial class ShellWindow : DraggableWindow
    {
        /// <summary>
        /// Guards InitializeServices so that activating the window again does not resolve the
        /// services or attach handlers a second time.
        /// </summary>
        private bool servicesInitialized;
        private IWindowService windowService;
        private ISettingsService settingsService;
        private IHotkeyService hotkeyService;
        private IKeyboardService keyboardService;
        private IReportingService reportingService;

        public ShellWindow()
        {
            // An exception while loading the XAML goes to the desktop app's HandleException
            // instead of leaving the constructor.
            try
            {
                InitializeComponent();
                System.Windows.Forms.Application.EnableVisualStyles();
            }
            catch (Exception ex)
            {
                ((App.Desktop.DesktopApp)Application.Current).HandleException(ex);
            }
        }

        /// <summary>
        /// Stays IntPtr.Zero until OnSourceInitialized runs, and BringToFront does nothing while it
        /// is zero.
        /// </summary>
        public IntPtr WindowHandle { get; private set; }

        public bool IsClosing { get; private set; }

        public static bool IsAnyWindowInForeground()
        {
            // Checks every window of the application, so a foreground dialog counts as well as
            // this shell.
            return Application.Current.Windows.OfType<Window>().Any(IsForegroundWindow);
        }

        private static bool IsForegroundWindow(Window window)
        {
            if (window == null)
                return false;
            // True only when the handle that Win32 reports as foreground is this window's own
            // handle.
            return (NativeMethods.GetForegroundWindow32() == new WindowInteropHelper(window).Handle);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowHandle = new WindowInteropHelper(this).Handle;
        }

        protected override void OnActivated(EventArgs e)
        {
            // Services are resolved here rather than in the constructor, so BringToFront,
            // HideOrReturnToTarget and MinimizeOrHide depend on the window having been activated
            // once.
            if (!servicesInitialized)
            {
                servicesInitialized = true;
                InitializeServices();
            }
            base.OnActivated(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            IsClosing = true;
            base.OnClosing(e);
        }

        private void InitializeServices()
        {
            windowService = Mvx.Resolve<IWindowService>();
            settingsService = Mvx.Resolve<ISettingsService>();
            hotkeyService = Mvx.Resolve<IHotkeyService>();
            hotkeyService.GlobalHotkeyPressed += (sender, e) => BringToFront();
            keyboardService = Mvx.Resolve<IKeyboardService>();
            reportingService = Mvx.Resolve<IReportingService>();
            SubscribeKeyboardShortcuts();
        }

        private void SubscribeKeyboardShortcuts()
        {
            // Applies the setting's current value now, and the Changed handler below adds or
            // removes the subscription on later changes.
            if (settingsService.EnableTripleCtrl)
                keyboardService.CtrlTriplePressed += OnCtrlTriplePressed;
            settingsService.EnableTripleCtrlChanged += (sender, e) =>
            {
                if (e.Value)
                    keyboardService.CtrlTriplePressed += OnCtrlTriplePressed;
                else
                    keyboardService.CtrlTriplePressed -= OnCtrlTriplePressed;
            };
            if (settingsService.EnableCtrlCHoldDown)
                keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
            settingsService.EnableCtrlCHoldDownChanged += OnEnableCtrlCHoldDownChanged;
        }

        private void OnCtrlTriplePressed(object sender, EventArgs e)
        {
            ToggleVisibility();
        }

        private void OnCtrlCHoldDown(object sender, EventArgs e)
        {
            BringToFront();
        }

        public void BringToFront()
        {
            try
            {
                if (WindowHandle == IntPtr.Zero)
                    return;
                if (!IsVisible)
                    Show();
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;
                // Topmost stays on through the native foreground, active and topmost calls, the 50
                // ms pause and Activate. It is then turned off again unless the user chose
                // StayOnTop.
                Topmost = true;
                NativeMethods.SetForegroundWindow32(WindowHandle);
                NativeMethods.SetActiveWindow(WindowHandle);
                NativeMethods.MakeTopmost(WindowHandle);
                Thread.Sleep(50);
                Activate();
                if (!settingsService.StayOnTop)
                    Topmost = false;
            }
            catch (Exception ex)
            {
                reportingService.ReportBugAsync(ex);
            }
        }

        public void HideOrReturnToTarget()
        {
            try
            {
                // Hides only when HideFromTaskbar is true and StayOnTop is false. In every other
                // combination, focus goes back to the last target application.
                if (!settingsService.HideFromTaskbar || settingsService.StayOnTop)
                    windowService.ReactivateLastTargetApp(null, false);
                else
                    Hide();
            }
            catch (Exception ex)
            {
                reportingService.ReportBugAsync(ex);
            }
        }

        private void ToggleVisibility()
        {
            // With any application window in the foreground, the toggle hides or returns;
            // otherwise it brings the shell forward.
            if (IsAnyWindowInForeground())
                HideOrReturnToTarget();
            else
                BringToFront();
        }

        public void MinimizeOrHide()
        {
            // A window already shown in the taskbar is simply minimized.
            if (ShowInTaskbar)
                WindowState = WindowState.Minimized;
            else if (settingsService.HideWhenInactive)
            {
                // With HideWhenInactive, the title is cleared and the window is briefly put in the
                // taskbar so it can be minimized, then taken out again. Otherwise the window is
                // hidden.
                Title = string.Empty;
                ShowInTaskbar = true;
                WindowState = WindowState.Minimized;
                ShowInTaskbar = false;
            }
            else
                Hide();
        }

        public bool IsWithinWorkingArea()
        {
            // Pairs every screen with the window's rectangle. For example, Left 100.7 and Width
            // 300.9 truncate to 100 and 300, so the method returns true if any single working area
            // fully contains that rectangle.
            IEnumerable<Tuple<System.Windows.Forms.Screen, System.Drawing.Rectangle>> screensWithBounds =
                System.Windows.Forms.Screen.AllScreens.Select(screen => PairWithBounds(screen));
            return screensWithBounds
                .Where(pair => pair.Item1.WorkingArea.Contains(pair.Item2))
                .Select(pair => pair.Item1)
                .Any();
        }

        private void OnEnableCtrlCHoldDownChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            if (e.Value)
                keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
            else
                keyboardService.CtrlCHoldDown -= OnCtrlCHoldDown;
        }

        private Tuple<System.Windows.Forms.Screen, System.Drawing.Rectangle> PairWithBounds(System.Windows.Forms.Screen screen)
        {
            // Every screen gets the same rectangle, built from the window's current Left, Top,
            // Width and Height.
            return new Tuple<System.Windows.Forms.Screen, System.Drawing.Rectangle>(screen,
                new System.Drawing.Rectangle((int)Left, (int)Top, (int)Width, (int)Height));
        }
    }
}
