/*
 * Hosts the app's main WPF window, which hides instead of closing and comes back through a global
 * hotkey or keyboard gestures. Construction forces standard menu drop alignment. Once the native
 * handle exists, OnSourceInitialized stores it, resolves settings and input services from
 * MvvmCross, subscribes the shortcuts and applies the saved placement. Any move writes the bounds
 * back into the settings, keeping a separate set for the Mini and Default layouts.
 * ShowAndActivate, ReactivateOrHide and MinimizeOrHide are the shared paths that bring the window
 * forward or put it away.
 */
using DorsaTia.Core;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;
using SQLite;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace App
{
    public sealed partial class MainWindow : DraggableWindow
    {
        /// <summary>
        /// Cached reflection handle to the private static field behind
        /// SystemParameters.MenuDropAlignment; it stays null if that field is not found, and the
        /// alignment is then left alone.
        /// </summary>
        private static FieldInfo _menuDropAlignmentField;
        private ISettingsService _settings;
        private IWindowService _windowService;
        private IHotkeyService _hotkeyService;
        private IKeyboardService _keyboardService;
        /// <summary>
        /// Native handle, IntPtr.Zero until OnSourceInitialized runs; ShowAndActivate does nothing
        /// while it is still zero.
        /// </summary>
        private IntPtr _hWnd;

        public MainWindow()
        {
            // Any failure while building the window goes to the application's HandleException
            // instead of propagating out of the constructor.
            try
            {
                // Runs before InitializeComponent, so the alignment is already corrected when the
                // XAML content is built.
                InitializeMenuDropAlignment();
                InitializeComponent();

                System.Windows.Forms.Application.EnableVisualStyles();

                Title = "DorsaTia";
            }
            catch (Exception ex)
            {
                ((Desktop.DesktopApp)System.Windows.Application.Current).HandleException(ex);
            }
        }

        public IntPtr GetWindowHandle()
        {
            return this._hWnd;
        }

        private void SetWindowHandle(IntPtr value)
        {
            this._hWnd = value;
        }

        private static void InitializeMenuDropAlignment()
        {
            // When Windows reports right-aligned menu drop, EnsureStandardPopupAlignment
            // overwrites the backing field with false, so menus and popups open in the standard
            // direction.
            _menuDropAlignmentField = 
                typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            EnsureStandardPopupAlignment();

            // because of multi monnitor support we need to set it back to false, because it seems there is a connection to this problem http://stackoverflow.com/questions/24385254/how-to-properly-handle-multi-display-systemparameters-based-positioning-in-net
            SystemParameters.StaticPropertyChanged += (s, e) => EnsureStandardPopupAlignment();
        }

        private static void EnsureStandardPopupAlignment()
        {
            if (SystemParameters.MenuDropAlignment && _menuDropAlignmentField != null)
            {
                _menuDropAlignmentField.SetValue(null, false);
            }
        }

        /// <summary>
        /// True when any window of this application owns the current foreground handle, not only
        /// this one; ToggleWindow uses it to choose between hiding and showing.
        /// </summary>
        public static bool IsAppWindowForeground()
        {
            return System.Windows.Application.Current.Windows.OfType<Window>().Any(win => NativeMethods.GetForegroundWindow32() == new WindowInteropHelper(win).Handle);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            RenderWorkarounds.DisableContentRenderingOptimization(this);
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Reapplied on every render pass, not only once at initialization.
            RenderWorkarounds.DisableContentRenderingOptimization(this);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle is stored first because ShowAndActivate treats a zero handle as "not
            // ready" and the hotkey subscriptions below can call it.
            SetWindowHandle(new WindowInteropHelper(this).Handle);

            InitializeServices();
            // Passing true lets the StartMinimized setting collapse the window at startup.
            ApplyWindowSettings(true);
        }

        protected override void OnClosing(CancelEventArgs args)
        {
            // Closing is always cancelled and the window only hides, so the same instance can be
            // shown again by the hotkey or shortcuts.
            args.Cancel = true;
            this.Visibility = Visibility.Hidden;
        }

        private void InitializeServices()
        {
            try
            {
                // If a service cannot be resolved, the failure is reported and rethrown, so
                // OnSourceInitialized stops before ApplyWindowSettings runs.
                this._settings = Mvx.Resolve<ISettingsService>();
                _windowService = Mvx.Resolve<IWindowService>();

                _hotkeyService = Mvx.Resolve<IHotkeyService>();
                _hotkeyService.GlobalHotkeyPressed += (s, d) =>
                {
                    ShowAndActivate();
                };

                _keyboardService = Mvx.Resolve<IKeyboardService>();
            }
            catch (MvvmCross.Platform.Exceptions.MvxIoCResolveException ex)
            {
                BugHandler.Report(new DorsaTiaException("Could not resolve necessary services", ex), null, false, true, true);
                throw;
            }

            // Runs only after resolution succeeds, because the subscriptions need both _settings
            // and _keyboardService.
            this.SubscribeKeyboardShortcuts();
        }

        private void SubscribeKeyboardShortcuts()
        {
            // Each gesture is wired according to its current setting, and a change handler adds or
            // removes the same method handler when the setting flips later.
            if (this._settings.EnableTripleCtrl)
            {
                _keyboardService.CtrlTriplePressed += OnCtrlTriplePressed;
            }
            this._settings.EnableTripleCtrlChanged += (s, e) =>
            {
                if (e.Value)
                {
                    _keyboardService.CtrlTriplePressed += OnCtrlTriplePressed;
                }
                else
                {
                    _keyboardService.CtrlTriplePressed -= OnCtrlTriplePressed;
                }
            };

            if (this._settings.EnableCtrlCHoldDown)
            {
                _keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
            }
            this._settings.EnableCtrlCHoldDownChanged += (s, e) =>
            {
                if (e.Value)
                {
                    _keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
                }
                else
                {
                    _keyboardService.CtrlCHoldDown -= OnCtrlCHoldDown;
                }
            };
        }

        private void OnCtrlTriplePressed(object sender, EventArgs eventArgs)
        {
            // Triple Ctrl toggles the window, while holding Ctrl+C below only ever shows it.
            this.ToggleWindow();
        }

        private void OnCtrlCHoldDown(object sender, EventArgs eventArgs)
        {
            this.ShowAndActivate();
        }

        public void ShowAndActivate()
        {
            if (this.GetWindowHandle() == IntPtr.Zero)
            {
                return;
            }
            try
            {
                if (!this.IsVisible)
                {
                    this.Show();
                }

                if (WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }

                // Topmost is forced on while the native calls push the window forward, then
                // dropped again unless StayOnTop is set or settings are missing.
                Topmost = true;
                NativeMethods.SetForegroundWindow32(this.GetWindowHandle());
                NativeMethods.SetActiveWindow(this.GetWindowHandle());
                NativeMethods.MakeTopmost(this.GetWindowHandle());
                // Blocks the calling thread for 50 ms between the native activation calls and
                // WPF's Activate.
                Thread.Sleep(50);
                this.Activate();
                if (this._settings == null || !this._settings.StayOnTop)
                {
                    this.Topmost = false;
                }
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, null, true, true, true);
            }
        }

        public void ReactivateOrHide()
        {
            try
            {
                // The window is hidden only when it has no taskbar entry and is not kept on top;
                // otherwise focus is handed back to the last target application through the window
                // service.
                if (this._settings.HideFromTaskbar && !this._settings.StayOnTop)
                {
                    this.Hide();
                }
                else
                {
                    this._windowService.ReactivateLastTargetApp(null, false);
                }
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, null, true, true, true);
            }
        }

        private void ToggleWindow()
        {
            if (IsAppWindowForeground())
            {
                this.ReactivateOrHide();
            }
            else
            {
                this.ShowAndActivate();
            }
        }

        public void MinimizeOrHide()
        {
            // With a taskbar entry, minimizing is enough.
            if (this.ShowInTaskbar)
            {
                this.WindowState = WindowState.Minimized;
            }
            else
            {
                // Without one, the window is minimized while ShowInTaskbar is briefly true and the
                // title is empty, then ShowInTaskbar is turned off again; without HideWhenInactive
                // it is simply hidden.
                if (this._settings.HideWhenInactive)
                {
                    this.Title = string.Empty;
                    this.ShowInTaskbar = true;
                    this.WindowState = WindowState.Minimized;
                    this.ShowInTaskbar = false;
                }
                else
                {
                    Hide();
                }
            }
        }

        protected override void OnMoved(EventArgs e)
        {
            base.OnMoved(e);

            // Every move is persisted; SaveDesktopBounds returns at once while _settings is still
            // null.
            this.SaveDesktopBounds();
        }

        private bool IsOnScreen()
        {
            // Left, Top, Width and Height are scaled to device pixels, the unit of the screens'
            // working areas, and truncated to int. Example: Left 10.7 at 100 percent becomes 10.
            var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
            var screens = System.Windows.Forms.Screen.AllScreens.Select(screen => new { screen, desktopRect = new System.Drawing.Rectangle((int)(Left * dpi.DpiScaleX), (int)(Top * dpi.DpiScaleY), (int)(Width * dpi.DpiScaleX), (int)(Height * dpi.DpiScaleY)) });

            // True only if one single screen's working area contains the whole rectangle. Example:
            // on a lone 1920×1040 working area, a 300-wide window at Left 1800 reaches 2100, so it
            // is off screen; a window straddling two monitors also counts as off screen.
            return screens
                .Where(screen => screen.screen.WorkingArea.Contains(screen.desktopRect))
                .Select(screen => screen.screen).Any();
        }

        /// <summary>
        /// Resolves settings lazily if they are still missing, applies topmost and taskbar state
        /// with live change handlers, then restores the bounds for the active DesktopUi and falls
        /// back to defaults when the result is off screen.
        /// </summary>
        public void ApplyWindowSettings(bool applySettings)
        {
            if (_settings == null)
            {
                Mvx.TryResolve(out _settings);

                if (_settings == null)
                {
                    BugHandler.Report(new DorsaTiaException("Settings are null"), null, true, true, true);
                    return;
                }
            }

            // Each step appends its tag before running, so the report shows how far the method
            // got. Example: a failure while setting Top in Mini mode sends
            // "LoadSettings(True):StayOnTopStayOnTopChangedShowInTaskbarHideFromTaskbarChangedStartMinimizedDesktopMinDesktopMinHeightDesktopLeftDesktopTop".
            string logMessage = $"LoadSettings({applySettings}):";
            try
            {
                logMessage += "StayOnTop";
                this.Topmost = this._settings.StayOnTop;
                logMessage += "StayOnTopChanged";
                this._settings.StayOnTopChanged += (s, e) => this.Topmost = e.Value;

                logMessage += "ShowInTaskbar";
                this.ShowInTaskbar = !this._settings.HideFromTaskbar;
                logMessage += "HideFromTaskbarChanged";
                this._settings.HideFromTaskbarChanged += (s, e) => this.ShowInTaskbar = !e.Value;

                logMessage += "StartMinimized";
                // StartMinimized only takes effect when the caller asks for settings to be
                // applied.
                if (applySettings && this._settings.StartMinimized)
                {
                    this.Visibility = Visibility.Collapsed;
                }

                if (this._settings.DesktopUi == DesktopUi.Mini)
                {
                    logMessage += "DesktopMin";
                    this.MinWidth = this._settings.DesktopMinWidthMiniDefault;
                    logMessage += "DesktopMinHeight";
                    this.MinHeight = this._settings.DesktopMinHeightMiniDefault;
                    logMessage += "DesktopLeft";
                    this.Left = this._settings.DesktopLeftMini;
                    logMessage += "DesktopTop";
                    this.Top = this._settings.DesktopTopMini;
                    logMessage += "DesktopWidth";
                    this.Width = this._settings.DesktopWidthMini;
                    logMessage += "DesktopHeight";
                    this.Height = this._settings.DesktopHeightMini;
                }
                else
                {
                    logMessage += "DesktopMin";
                    this.MinWidth = this._settings.DesktopMinWidthDefault;
                    logMessage += "DesktopMinHeight";
                    this.MinHeight = this._settings.DesktopMinHeightDefault;
                    logMessage += "DesktopLeft";
                    this.Left = this._settings.DesktopLeft;
                    logMessage += "DesktopTop";
                    this.Top = this._settings.DesktopTop;
                    logMessage += "DesktopWidth";
                    this.Width = this._settings.DesktopWidth;
                    logMessage += "DesktopHeight";
                    this.Height = this._settings.DesktopHeight;
                }

                // Saved bounds that fit entirely on one screen are kept as they are, and nothing
                // is written back.
                if (this.IsOnScreen())
                {
                    return;
                }

                logMessage += "DesktopDefault_START";
                logMessage += "DesktopLeft";
                this.Left = this._settings.DesktopLeftDefault;
                logMessage += "DesktopTop";
                this.Top = this._settings.DesktopTopDefault;
                logMessage += "DesktopWidth";
                // Any DesktopUi other than Mini takes the Default sizes here.
                this.Width = this._settings.DesktopUi == DesktopUi.Mini ? this._settings.DesktopWidthMiniDefault : this._settings.DesktopWidthDefault;
                logMessage += "DesktopHeight";
                this.Height = this._settings.DesktopUi == DesktopUi.Mini ? this._settings.DesktopHeightMiniDefault : this._settings.DesktopHeightDefault;
                logMessage += "DesktopDefault_END";

                // The fallback placement is written back, so the next start restores it instead of
                // the off-screen values.
                this.SaveDesktopBounds();
                logMessage += "WHOLE_END";
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, logMessage, true, true, true);
            }
        }

        public void SaveDesktopBounds()
        {
            if (_settings == null)
            {
                return;
            }

            try
            {
                DesktopUi desktopUi = this._settings.DesktopUi;
                {
                    // Only Default and Mini have stored bounds; any other DesktopUi value writes
                    // nothing.
                    if (desktopUi == DesktopUi.Default)
                    {
                        this._settings.DesktopLeft = this.Left;
                        this._settings.DesktopTop = this.Top;
                        this._settings.DesktopWidth = this.Width;
                        this._settings.DesktopHeight = this.Height;
                    }
                    else if (desktopUi == DesktopUi.Mini)
                    {
                        this._settings.DesktopLeftMini = this.Left;
                        this._settings.DesktopTopMini = this.Top;
                        this._settings.DesktopWidthMini = this.Width;
                        this._settings.DesktopHeightMini = this.Height;
                    }
                }
            }
            catch (SQLiteException ex)
            {
                // Only SQLite errors are caught here; they are reported with this message and the
                // bounds stay unsaved.
                var msg = "Database is locked, please try to repair the problem.";
                BugHandler.Report(ex, msg, true, true, true);
                return;
            }
        }
    }
}
