/*
 * Hosts the main desktop window and keeps it in sync with the settings service, showing, hiding
 * and activating it in response to global hotkeys and keyboard gestures. Once the native window
 * exists, OnSourceInitialized stores its handle, resolves the services through Mvx, wires the
 * keyboard events and applies the stored position, size and display flags. Moves write the bounds
 * back to settings for whichever UI mode is active, and closing only hides the window. Activation
 * calls are ignored until the handle has been stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Markup;
using DorsaTia.Core;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Windows.Desktop.Views;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using SQLite;
using Application = System.Windows.Application;
using Rectangle = System.Drawing.Rectangle;

namespace App.Desktop
{
	/// <summary>
	///     Interaction logic for ShellWindow.xaml
	/// </summary>
	public sealed partial class ShellWindow : DraggableWindow
	{
		/// <summary>
		/// Holds a non-public static SystemParameters field found by name; it is shared by every
		/// instance and is null when the lookup finds nothing.
		/// </summary>
		private static System.Reflection.FieldInfo _menuDropAlignmentField;

		private ISettingsService _settings;
		private IWindowService _windowService;
		private IHotkeyService _hotkeyService;
		private IKeyboardService _keyboardService;
		/// <summary>
		/// Stays IntPtr.Zero until OnSourceInitialized runs, and ActivateWindow checks for that
		/// value.
		/// </summary>
		private IntPtr _handle;

		public ShellWindow()
		{
			// Any failure here is passed to the application's handler instead of propagating, so
			// the window object is still created.
			try
			{
				HookMenuDropAlignment();
				var appName = DorsaTia.Windows.Common.App.Common.Name;
				this.InitializeComponent();
				System.Windows.Forms.Application.EnableVisualStyles();

				this.Title = appName;
			}
			catch (Exception ex)
			{
				((DesktopApp)Application.Current).HandleException(ex);
			}
		}

		public IntPtr GetWindowHandle()
		{
			return _handle;
		}

		private void SetWindowHandle(IntPtr handle)
		{
			_handle = handle;
		}

		private static void HookMenuDropAlignment()
		{
			// When no field of this name exists, GetField returns null and ApplyMenuDropAlignment
			// does nothing.
			_menuDropAlignmentField = typeof(SystemParameters).GetField("_showSingleParameterMethodInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			ApplyMenuDropAlignment();
			// Static properties can change after startup, so the check runs again on every change
			// and not only once.
			SystemParameters.StaticPropertyChanged += (ss, e) => ApplyMenuDropAlignment();
		}

		private static void ApplyMenuDropAlignment()
		{
			// The field is written only while MenuDropAlignment reports true.
			if (SystemParameters.MenuDropAlignment && _menuDropAlignmentField != null)
			{
				_menuDropAlignmentField.SetValue(null, false);
			}
		}

		public static bool HasForegroundWindow()
		{
			// Checks every window the application owns, not just this one, against the native
			// foreground handle, so ToggleWindow treats any foreground app window as shown.
			return Application.Current.Windows.OfType<Window>().Any(window => window != null && NativeMethods.GetForegroundWindow32() == new System.Windows.Interop.WindowInteropHelper(window).Handle);
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			WindowHelper.UpdateMargin(this);
		}

		protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			WindowHelper.UpdateMargin(this);
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// The handle exists only from this point, so storing it first lets the later steps and
			// ActivateWindow use it.
			this.SetWindowHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);
			this.ResolveServices();
			this.ApplyWindowSettings(true);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling turns a close request into a hide, so the window and its event
			// subscriptions stay alive.
			e.Cancel = true;
			this.Visibility = Visibility.Hidden;
		}

		private void ResolveServices()
		{
			try
			{
				_settings = Mvx.Resolve<ISettingsService>();
				_windowService = Mvx.Resolve<IWindowService>();
				_hotkeyService = Mvx.Resolve<IHotkeyService>();
				_hotkeyService.GlobalHotkeyPressed += this.OnGlobalHotkeyPressed;
				// An empty or null custom hotkey registers nothing, and the pressed event is still
				// subscribed.
				if (!string.IsNullOrEmpty(_settings.CustomGlobalHotkey))
					_hotkeyService.RegisterCustomGlobalHotkey(_settings.CustomGlobalHotkey);
				_keyboardService = Mvx.Resolve<IKeyboardService>();
			}
			catch (MvxIoCResolveException ex)
			{
				BugHandler.Report(new DorsaTiaException("Ioc exception", ex), false);
				// After reporting, the exception is rethrown, so HookKeyboardShortcuts runs only
				// when every service resolved.
				throw;
			}

			this.HookKeyboardShortcuts();
		}

		private void HookKeyboardShortcuts()
		{
			// Subscribes now if the gesture is already enabled; the Changed handlers below add or
			// remove the subscription when the setting is switched later.
			if (_settings.EnableTripleCtrl)
			{
				_keyboardService.CtrlTriplePressed += this.OnCtrlTriplePressed;
			}

			_settings.EnableTripleCtrlChanged += (s, e) =>
			{
				if (e.Value)
				{
					_keyboardService.CtrlTriplePressed += this.OnCtrlTriplePressed;
				}
				else
				{
					_keyboardService.CtrlTriplePressed -= this.OnCtrlTriplePressed;
				}
			};

			if (_settings.EnableCtrlCHoldDown)
			{
				_keyboardService.CtrlCHoldDown += this.OnCtrlCHoldDown;
			}

			_settings.EnableCtrlCHoldDownChanged += (s, e) =>
			{
				if (e.Value)
				{
					_keyboardService.CtrlCHoldDown += this.OnCtrlCHoldDown;
				}
				else
				{
					_keyboardService.CtrlCHoldDown -= this.OnCtrlCHoldDown;
				}
			};
		}

		private void OnGlobalHotkeyPressed(object sender, string e)
		{
			this.ActivateWindow();
		}

		private void OnCtrlTriplePressed(object sender, EventArgs e)
		{
			this.ToggleWindow();
		}

		private void OnCtrlCHoldDown(object sender, EventArgs e)
		{
			this.ActivateWindow();
		}

		public void ActivateWindow()
		{
			// Returns silently before OnSourceInitialized has stored the handle.
			if (GetWindowHandle() == IntPtr.Zero)
			{
				return;
			}

			try
			{
				if (!this.IsVisible)
				{
					this.Show();
				}

				if (this.WindowState == WindowState.Minimized)
				{
					this.WindowState = WindowState.Normal;
				}

				// Topmost is raised first and the native calls bring the window forward; after the
				// 50 ms pause, which blocks the calling thread, Topmost is dropped again unless
				// StayOnTop is set or settings are missing.
				this.Topmost = true;
				NativeMethods.SetForegroundWindow32(GetWindowHandle());
				NativeMethods.SetActiveWindow(GetWindowHandle());
				NativeMethods.MakeTopmost(GetWindowHandle());
				System.Threading.Thread.Sleep(50);
				this.Activate();

				if (_settings == null || !_settings.StayOnTop)
				{
					this.Topmost = false;
				}

				(this.Content as HomeView)?.ActivateClipWindow();
			}
			catch (Exception ex)
			{
				BugHandler.Report(ex);
			}
		}

		public void HideOrReactivate()
		{
			try
			{
				// The window is hidden only when it is kept out of the taskbar and not pinned on
				// top; otherwise focus goes back to the last target app through the window service
				// and the window stays where it is.
				if (!_settings.HideFromTaskbar || _settings.StayOnTop)
				{
					_windowService.ReactivateLastTargetApp(null, false);
					return;
				}

				this.Hide();
			}
			catch (Exception ex)
			{
				BugHandler.Report(ex);
			}
		}

		private void ToggleWindow()
		{
			if (HasForegroundWindow())
			{
				this.HideOrReactivate();
			}
			else
			{
				this.ActivateWindow();
			}
		}

		public void MinimizeOrHide()
		{
			// With a taskbar entry a plain minimize is enough.
			if (this.ShowInTaskbar)
			{
				this.WindowState = WindowState.Minimized;
			}
			else if (_settings.HideWhenInactive)
			{
				// With no taskbar entry and HideWhenInactive set, the title is cleared and
				// ShowInTaskbar is switched on only around the minimize, so the window ends up
				// minimized with no taskbar entry; otherwise it is hidden.
				this.Title = string.Empty;
				this.ShowInTaskbar = true;
				this.WindowState = WindowState.Minimized;
				this.ShowInTaskbar = false;
			}
			else
			{
				this.Hide();
			}
		}

		protected override void OnMoved(EventArgs e)
		{
			base.OnMoved(e);
			// Every move is written to settings, which SaveWindowBounds skips while settings are
			// still null.
			this.SaveWindowBounds();
		}

		private bool IsOnAnyScreen()
		{
			// The whole window must fit inside one screen's working area. With a working area of
			// 0,0,1920,1040, a window at Left 1800 and Width 300 ends at 2100, so it counts as
			// off-screen, and so does a window spanning two monitors. The bounds are scaled to device
			// pixels, the unit of the working areas.
			var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
			var screens = Screen.AllScreens.Select(s => new Tuple<Screen, Rectangle>(s, new Rectangle((int)(this.Left * dpi.DpiScaleX), (int)(this.Top * dpi.DpiScaleY), (int)(this.Width * dpi.DpiScaleX), (int)(this.Height * dpi.DpiScaleY))));
			return screens.Where(item => item.Item1.WorkingArea.Contains(item.Item2)).Select(item => item.Item1).Any();
		}

		public void ApplyWindowSettings(bool isStartup)
		{
			if (_settings == null)
			{
				// Supports calls made before ResolveServices has run; if settings still cannot be
				// resolved, the call reports and returns, although the finally block below still
				// runs.
				Mvx.TryResolve(out _settings);
				if (_settings == null)
				{
					BugHandler.Report(new DorsaTiaException("Not able to resolve ISettingsService"));
					return;
				}
			}

			// The markers added to logitem record how far the method got, so a failure report
			// shows which step threw.
			var logitem = "Mobile = " + isStartup;

			try
			{
				logitem += " -1- ";
				this.Topmost = _settings.StayOnTop;
				logitem += " -1.1- ";
				_settings.StayOnTopChanged += (s, e) => this.Topmost = e.Value;

				logitem += " -2- ";
				this.ShowInTaskbar = !_settings.HideFromTaskbar;
				logitem += " -2.1- ";
				_settings.HideFromTaskbarChanged += (s, e) => this.ShowInTaskbar = !e.Value;

				logitem += " -3- ";
				if (isStartup)
				{
					// StartMinimized collapses the window only on the startup call; later calls
					// leave visibility unchanged.
					if (_settings.StartMinimized)
					{
						this.Visibility = Visibility.Collapsed;
					}
				}

				// The Mini and default layouts keep separate minimum sizes and stored bounds, and
				// the set read here matches the set SaveWindowBounds writes.
				if (_settings.DesktopUi == DesktopUi.Mini)
				{
					logitem += " -4-";
					this.MinWidth = _settings.DesktopMinWidthMiniDefault;
					logitem += " -5-";
					this.MinHeight = _settings.DesktopMinHeightMiniDefault;
					logitem += " -6-";
					this.Left = _settings.DesktopLeftMini;
					logitem += " -7-";
					this.Top = _settings.DesktopTopMini;
					logitem += " -8-";
					this.Width = _settings.DesktopWidthMini;
					logitem += " -9-";
					this.Height = _settings.DesktopHeightMini;
				}
				else
				{
					logitem += " -4-";
					this.MinWidth = _settings.DesktopMinWidthDefault;
					logitem += " -5-";
					this.MinHeight = _settings.DesktopMinHeightDefault;
					logitem += " -6-";
					this.Left = _settings.DesktopLeft;
					logitem += " -7-";
					this.Top = _settings.DesktopTop;
					logitem += " -8-";
					this.Width = _settings.DesktopWidth;
					logitem += " -9-";
					this.Height = _settings.DesktopHeight;
				}

				// Stored bounds that fit inside one screen's working area are kept as they are;
				// otherwise the defaults below replace them.
				if (this.IsOnAnyScreen())
				{
					return;
				}

				logitem += " -10-";
				logitem += " -6-";
				this.Left = _settings.DesktopLeftDefault;
				logitem += " -7-";
				this.Top = _settings.DesktopTopDefault;
				logitem += " -8-";
				this.Width = _settings.DesktopUi == DesktopUi.Mini ? _settings.DesktopWidthMiniDefault : _settings.DesktopWidthDefault;
				logitem += " -9-";
				this.Height = _settings.DesktopUi == DesktopUi.Mini ? _settings.DesktopHeightMiniDefault : _settings.DesktopHeightDefault;

				logitem += " -15-";
				// Saving the fallback bounds means the next start reads them instead of the
				// off-screen values.
				this.SaveWindowBounds();

				logitem += " -16-";
			}
			catch (Exception ex)
			{
				BugHandler.Report(ex, logMessage: logitem);
			}
			finally
			{
				// The clip window, which this window hosts, takes the bounds just applied.
				(this.Content as HomeView)?.TakeBounds(this);
			}
		}

		public void SaveWindowBounds()
		{
			// Moves that happen before settings are resolved are not saved.
			if (_settings == null)
			{
				return;
			}

			try
			{
				var desktopUi = _settings.DesktopUi;

				// Only the Default and Mini layouts store bounds; any other DesktopUi value writes
				// nothing.
				if (desktopUi == DesktopUi.Default)
				{
					_settings.DesktopLeft = this.Left;
					_settings.DesktopTop = this.Top;
					_settings.DesktopWidth = this.Width;
					_settings.DesktopHeight = this.Height;
				}
				else if (desktopUi == DesktopUi.Mini)
				{
					_settings.DesktopLeftMini = this.Left;
					_settings.DesktopTopMini = this.Top;
					_settings.DesktopWidthMini = this.Width;
					_settings.DesktopHeightMini = this.Height;
				}
			}
			catch (SQLiteException ex)
			{
				// Errors from the settings store are reported and swallowed, so a failed save does
				// not interrupt a move.
				BugHandler.Report(ex, true, true, "Error in UpdateSettings", true);
			}
		}
	}
}
