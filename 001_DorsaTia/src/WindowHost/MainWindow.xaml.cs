using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using DorsaTia.Core;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;

namespace WindowHost
{
    public sealed partial class MainWindow : DraggableWindow
    {
        // ReSharper disable once InconsistentNaming
        private static FieldInfo _menuDropAlignmentField;

        /// <summary>
        /// Sets the private static SystemParameters field _menuDropAlignment to false, so menus and
        /// popups open with standard alignment even when the system setting is right-aligned.
        /// </summary>
        private static void InitializePopupAlignment()
        {
            // GetField returns null when the field is absent. EnsureStandardPopupAlignment then
            // leaves the system alignment as it is.
            _menuDropAlignmentField = typeof (SystemParameters).GetField(@"_menuDropAlignment",
                BindingFlags.NonPublic | BindingFlags.Static);

            EnsureStandardPopupAlignment();
            // Re-applied on every SystemParameters change, since a system setting change can set
            // the field again. The event is static and is subscribed once per constructed
            // MainWindow.
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
        }

        private ISettingsService _settings;
        private IWindowService _windowService;
        private IHotkeyService _hotkeyService;
        private IKeyboardService _keyboardService;

        private IntPtr _windowHandle;
        private bool _isClosing;

        public MainWindow()
        {
            // Any setup exception goes to DesktopApp.HandleException instead of leaving the
            // constructor, so the window can be returned without its XAML content.
            try
            {
                InitializePopupAlignment();

                InitializeComponent();

                System.Windows.Forms.Application.EnableVisualStyles();

                Title = global::DorsaTia.Windows.Common.App.Common.Name;
            }
            catch (Exception e)
            {
                ((App.Desktop.DesktopApp)Application.Current).HandleException(e);
            }
        }

        public IntPtr WindowHandle()
        {
            return _windowHandle;
        }

        private void SetWindowHandle(IntPtr value)
        {
            _windowHandle = value;
        }

        public bool IsHiddenOnClose()
        {
            // True only while OnClosing runs.
            return _isClosing;
        }

        private void SetHiddenOnClose(bool value)
        {
            _isClosing = value;
        }

        private static void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EnsureStandardPopupAlignment();
        }

        private static void EnsureStandardPopupAlignment()
        {
            // Writes only when the current value is true.
            if (SystemParameters.MenuDropAlignment && _menuDropAlignmentField != null)
            {
                _menuDropAlignmentField.SetValue(null, false);
            }
        }

        public static bool IsAnyWindowForeground()
        {
            return Application.Current.Windows.OfType<Window>().Any(window =>
            {
                if (window == null)
                {
                    return false;
                }

                var windowInteropHelper = new WindowInteropHelper(window);
                return NativeMethods.GetForegroundWindow32() == windowInteropHelper.Handle;
            });
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Called after initialization and again after every render.
            RenderWorkarounds.DisableContentRenderingOptimization(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            RenderWorkarounds.DisableContentRenderingOptimization(this);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The handle is stored before the services are wired, so a hotkey arriving after
            // wiring finds a non-zero handle.
            SetWindowHandle(new WindowInteropHelper(this).Handle);

            InitializeServices();
            // The only call with startup true, so StartMinimized applies just once.
            ApplySettings(true);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Code reached while Visibility is changing sees IsHiddenOnClose as true, so
            // ShowAndActivate and ReturnFocusOrHide do nothing then.
            SetHiddenOnClose(true);

            // Every close becomes a hide. base.OnClosing is not called, so handlers of the Closing
            // event never run for this window.
            e.Cancel = true;
            Visibility = Visibility.Hidden;

            // The close is cancelled, so the hidden window can be shown again.
            SetHiddenOnClose(false);
        }

        private void InitializeServices()
        {
            try
            {
                _settings = Mvx.Resolve<ISettingsService>();
                _windowService = Mvx.Resolve<IWindowService>();
                _hotkeyService = Mvx.Resolve<IHotkeyService>();

                // A lambda, so this subscription cannot be removed.
                _hotkeyService.GlobalHotkeyPressed += (sender, s) => ShowAndActivate();

                _keyboardService = Mvx.Resolve<IKeyboardService>();
            }
            catch (MvvmCross.Platform.Exceptions.MvxIoCResolveException ex)
            {
                // Reported, then rethrown out of OnSourceInitialized, so ApplySettings is not
                // reached.
                BugHandler.Report(new DorsaTiaException("Unable to setup message hook", ex), false, true, null, true);
                throw;
            }

            RegisterCtrlCtrlCtrlEvents();
        }

        private void RegisterCtrlCtrlCtrlEvents()
        {
            if (_settings.EnableTripleCtrl)
            {
                _keyboardService.CtrlTriplePressed += OnCtrlTriplePressed;
            }

            // A lambda added once per InitializeServices call. It adds or removes
            // OnCtrlTriplePressed to match the new setting.
            _settings.EnableTripleCtrlChanged += (sender, e) =>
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

            if (_settings.EnableCtrlCHoldDown)
            {
                _keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
            }

            _settings.EnableCtrlCHoldDownChanged += EnableCtrlCHoldDownChanged;
        }

        private void OnCtrlTriplePressed(object sender, EventArgs e)
        {
            HandleCtrlTriplePress();
        }

        private void OnCtrlCHoldDown(object sender, EventArgs e)
        {
            ShowAndActivate();
        }

        public void ShowAndActivate()
        {
            // Does nothing while a close is being turned into a hide, or before the handle exists.
            if (IsHiddenOnClose() || WindowHandle() == IntPtr.Zero)
            {
                return;
            }

            try
            {
                if (!IsVisible)
                {
                    Show();
                }

                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }

                // Topmost is forced on to bring the window to the front, then cleared below unless
                // StayOnTop is set.
                Topmost = true;
                NativeMethods.SetForegroundWindow32(WindowHandle());
                NativeMethods.SetActiveWindow(WindowHandle());
                NativeMethods.MakeTopmost(WindowHandle());
                // Blocks the UI thread for 50 ms between the native foreground calls and the WPF
                // Activate.
                Thread.Sleep(50);
                Activate();

                // With no settings service, Topmost is cleared as well.
                if (_settings == null || !_settings.StayOnTop)
                {
                    Topmost = false;
                }
            }
            catch (Exception ex)
            {
                // Reported and swallowed, so a failure here never leaves a hotkey or keyboard
                // handler.
                BugHandler.Report(ex, true, true, null, true);
            }
        }

        public void ReturnFocusOrHide()
        {
            if (IsHiddenOnClose())
            {
                return;
            }

            try
            {
                // Focus goes back to the last app when the window is on the taskbar or topmost.
                // Otherwise it is hidden.
                if (!_settings.HideFromTaskbar || _settings.StayOnTop)
                {
                    _windowService.ReactivateLastTargetApp(null, false);
                }
                else
                {
                    Hide();
                }
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, true, true, null, true);
            }
        }

        private void HandleCtrlTriplePress()
        {
            // Any window of this application in the foreground counts, not just this one.
            if (IsAnyWindowForeground())
            {
                ReturnFocusOrHide();
            }
            else
            {
                ShowAndActivate();
            }
        }

        public void MinimizeToTaskbar()
        {
            // Without a taskbar button and with HideWhenInactive set, the window is minimized with
            // ShowInTaskbar briefly on, then turned off again.
            if (ShowInTaskbar)
            {
                WindowState = WindowState.Minimized;
            }
            else
            {
                if (_settings.HideWhenInactive)
                {
                    Title = string.Empty;
                    ShowInTaskbar = true;
                    WindowState = WindowState.Minimized;
                    ShowInTaskbar = false;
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

            // Every move stores the bounds under the current DesktopUi.
            SaveWindowBounds();
        }

        private bool WindowPositionInScreenBounds()
        {
            // The casts truncate fractions before the working-area test.
            var screenRectagles =
                from screen in System.Windows.Forms.Screen.AllScreens
                select new {screen, rectangle = new Rectangle((int) Left, (int) Top, (int) Width, (int) Height)};
            return screenRectagles.Where(a => a.screen.WorkingArea.Contains(a.rectangle))
                .Select(a => a.screen)
                .Any();
        }

        /// <summary>
        /// Applies topmost, taskbar, start-minimized and bounds settings. startup is true only on
        /// the call from OnSourceInitialized.
        /// </summary>
        public void ApplySettings(bool startup)
        {
            if (_settings == null)
            {
                // Falls back to the container when InitializeServices did not set the field. If it
                // is still missing, the window keeps its current state.
                Mvx.TryResolve(out _settings);
                if (_settings == null)
                {
                    BugHandler.Report(new DorsaTiaException("Unable to get settings service"), true, true, null, true);
                    return;
                }
            }

            // Each step appends its name before it runs, so the report names the step that threw.
            // For example, "UPDATE UI True STAY_ON_TOP HIDE_FROM_TASKBAR" means the taskbar
            // setting failed.
            var log = $"UPDATE UI {startup}";

            try
            {
                log += " STAY_ON_TOP";
                Topmost = _settings.StayOnTop;
                // A lambda is added on every ApplySettings call.
                _settings.StayOnTopChanged += (sender, e) => Topmost = e.Value;

                log += " HIDE_FROM_TASKBAR";
                ShowInTaskbar = !_settings.HideFromTaskbar;
                // The same handler is added again on every ApplySettings call.
                _settings.HideFromTaskbarChanged += OnHideFromTaskbarChanged;

                log += " START_MINIMIZED";
                if (startup)
                {
                    if (_settings.StartMinimized)
                    {
                        // Collapsed only on the startup call. Later calls never hide the window.
                        Visibility = Visibility.Collapsed;
                    }
                }

                // Mini and Default keep separate bounds and minimum sizes.
                if (_settings.DesktopUi == DesktopUi.Mini)
                {
                    log += " MINWIDTH";
                    MinWidth = _settings.DesktopMinWidthMiniDefault;
                    log += " MINHEIGHT";
                    MinHeight = _settings.DesktopMinHeightMiniDefault;
                    log += " LEFT";
                    Left = _settings.DesktopLeftMini;
                    log += " TOP";
                    Top = _settings.DesktopTopMini;
                    log += " WIDTH";
                    Width = _settings.DesktopWidthMini;
                    log += " HEIGHT";
                    Height = _settings.DesktopHeightMini;
                }
                else
                {
                    log += " MINWIDTH";
                    MinWidth = _settings.DesktopMinWidthDefault;
                    log += " MINHEIGHT";
                    MinHeight = _settings.DesktopMinHeightDefault;
                    log += " LEFT";
                    Left = _settings.DesktopLeft;
                    log += " TOP";
                    Top = _settings.DesktopTop;
                    log += " WIDTH";
                    Width = _settings.DesktopWidth;
                    log += " HEIGHT";
                    Height = _settings.DesktopHeight;
                }

                // Saved bounds are kept only when the whole rectangle fits in one screen's working
                // area. Otherwise the defaults below are applied and saved, so the next start
                // reads them.
                if (WindowPositionInScreenBounds())
                {
                    return;
                }

                log += " POS=DEFAULT";

                log += " LEFT";
                Left = _settings.DesktopLeftDefault;
                log += " TOP";
                Top = _settings.DesktopTopDefault;
                log += " WIDTH";
                // Width and height follow the DesktopUi, while the default Left and Top are
                // shared.
                Width = (_settings.DesktopUi == DesktopUi.Mini)
                    ? _settings.DesktopWidthMiniDefault
                    : _settings.DesktopWidthDefault;
                log += " HEIGHT";
                Height = (_settings.DesktopUi == DesktopUi.Mini)
                    ? _settings.DesktopHeightMiniDefault
                    : _settings.DesktopHeightDefault;

                log += " SAVE";
                SaveWindowBounds();

                log += " DONE";
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, true, true, log, true);
            }
        }

        public void SaveWindowBounds()
        {
            if (_settings == null)
            {
                return;
            }

            // Only SQLiteException from the settings store is caught here. Other exceptions reach
            // the caller.
            try
            {
                // A DesktopUi other than Default or Mini stores nothing.
                switch (_settings.DesktopUi)
                {
                    case DesktopUi.Default:
                        _settings.DesktopLeft = Left;
                        _settings.DesktopTop = Top;
                        _settings.DesktopWidth = Width;
                        _settings.DesktopHeight = Height;
                        break;
                    case DesktopUi.Mini:
                        _settings.DesktopLeftMini = Left;
                        _settings.DesktopTopMini = Top;
                        _settings.DesktopWidthMini = Width;
                        _settings.DesktopHeightMini = Height;
                        break;
                }
            }
            catch (SQLite.SQLiteException ex)
            {
                BugHandler.Report(ex, true, true, "MainWindow", true);
            }
        }

        private void EnableCtrlCHoldDownChanged(object sender,
            ValueChangedEventArgs<bool> valueChangedEventArgs)
        {
            if (valueChangedEventArgs.Value)
            {
                _keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
            }
            else
            {
                _keyboardService.CtrlCHoldDown -= OnCtrlCHoldDown;
            }
        }

        private void OnStayOnTopChanged(object sender, ValueChangedEventArgs<bool> valueChangedEventArgs)
        {
            Topmost = valueChangedEventArgs.Value;
        }

        private void OnHideFromTaskbarChanged(object sender, ValueChangedEventArgs<bool> valueChangedEventArgs)
        {
            // Inverted, because the setting hides while ShowInTaskbar shows.
            ShowInTaskbar = !valueChangedEventArgs.Value;
        }
    }
}
