/*
 * Hosts the main desktop window and ties it to the settings, window, hotkey and keyboard services.
 * The constructor builds the window, and OnSourceInitialized then captures the native handle,
 * resolves the services and applies the stored layout, in that order. Keyboard and hotkey events
 * end in BringToFront or ToggleWindow, which use native calls to force the window to the
 * foreground. Window geometry is kept in settings separately for the Mini and Default layouts:
 * OnMoved saves it, and ApplyWindowLayout restores it, falling back to defaults when the stored
 * bounds fit no screen's working area.
 */
using DorsaTia.Core;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace App.Windows
{
	public sealed partial class DorsaTiaDesktopWindow : DraggableWindow
	{
		#region Variables and properties

		private ISettingsService _settings;
		private IWindowService _window;
		private IHotkeyService _hotkey;
		private IKeyboardService _keyboard;
		
		/// <summary>
		/// Zero until OnSourceInitialized runs; BringToFront does nothing while it is zero.
		/// </summary>
		private IntPtr _handle;
		public IntPtr GetWindowHandle()
		{
			return _handle;
		}

		private void SetHandle(IntPtr value)
		{
			_handle = value;
		}

		#endregion

		#region Construction

		/// <summary>
		/// Sets WPF's private static MenuDropAlignmentField back to false whenever
		/// SystemParameters.MenuDropAlignment reports true, so the system setting is overridden for
		/// this process. If reflection finds no such field, Fix does nothing.
		/// </summary>
		private static class MenuDropAlignmentFix
		{
			private static System.Reflection.FieldInfo _s_menuDropAlignmentField;

			public static void Apply()
			{
				// Get SystemParameters.MenuDropAlignmentField via reflection.
				_s_menuDropAlignmentField = typeof(SystemParameters).GetField("MenuDropAlignmentField", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
				// Fix it now for the first/current menu.
				Fix();
				// Handle future changes to SystemParameters.MenuDropAlignment to fix it then as well.
				SystemParameters.StaticPropertyChanged += new PropertyChangedEventHandler(SystemParameters_StaticPropertyChanged);
			}

			private static void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				Fix();
			}

			/// <summary>
			/// Runs once at Apply and again after every static SystemParameters property change,
			/// because a change may restore the system value.
			/// </summary>
			private static void Fix()
			{
				if (SystemParameters.MenuDropAlignment && _s_menuDropAlignmentField != null)
				{
					_s_menuDropAlignmentField.SetValue(null, false);
				}
			}
		}

		/// <summary>
		/// Compares the native foreground handle with the handle of each WPF window in the
		/// application, so any of them counts, not only this one.
		/// </summary>
		public static bool IsAnyWindowForeground()
		{
			var active = NativeMethods.GetForegroundWindow32();
			var match = Application.Current.Windows.OfType<Window>().Any(window => (active == new WindowInteropHelper(window).Handle));
			return match;
		}

		public DorsaTiaDesktopWindow()
		{
			try
			{
				// Applied before InitializeComponent so the override is already in place when the
				// window's menus are built.
				MenuDropAlignmentFix.Apply();

				InitializeComponent();

				Forms.Application.EnableVisualStyles();

				Title = "⏰²²²²²²²²²²²²²²²²²²²²²რ⃤ʦˢۂȪ⚪ƔࡆࠀಸʿМˀᏼԹࡃ⛔Ⱨ⚪ʰ࡛ಊѢ⚪Ŵࡆࠀ३ℎᏼԹࡃ✳Ȫሤі࠾ϋಊѢ⚪Ψࡋ࠾ϋ३ℎᏼԹࡃ✳ȪႦଇஏळPʘ೵җƔࡆࠀȒИͧᏼԹࡃ✳ȪႦଇஏळ⚪ݢఙတҹȚ୳ᔡϋ३ℎᏼԹࡃ✳ȪႦଇஏळݵࡆࠀಸʿМˀᏼԹࡃ⛔Ⱨ⚪ʰ࡛ಿԡ✳ȪႦଥϲ೵ҕتᇍℴݵࡆࠀϲұᏼԹࡃઅʒȚଇͧ⚔ݢࡍࠄහՅறǀтఙတҹȚ୳ᔡϋ";
			}
			catch (Exception ex)
			{
				((Desktop.DesktopApp)Application.Current).HandleException(ex);
			}
		}

		#endregion

		#region Window handlers

		/// <summary>
		/// The rendering workaround is applied both at initialisation and on every render pass.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			RenderWorkarounds.DisableContentRenderingOptimization(this);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			RenderWorkarounds.DisableContentRenderingOptimization(this);
		}

		/// <summary>
		/// The native handle exists only from this point on, so the handle is captured first, then
		/// the services are resolved, then the layout that reads the settings is applied.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			SetHandle(new WindowInteropHelper(this).Handle);
			InitSettings();
			ApplyWindowLayout(true); 
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing only hides the window. The instance and its event subscriptions stay alive,
			// so hotkeys can show it again.
			e.Cancel = true; // Prevent close.
			Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// A failed service resolution is reported and then rethrown, so the window cannot continue
		/// with missing services.
		/// </summary>
		private void InitSettings()
		{
			try
			{
				_settings = Mvx.Resolve<ISettingsService>();
				_window = Mvx.Resolve<IWindowService>();
				_hotkey = Mvx.Resolve<IHotkeyService>();
				_hotkey.GlobalHotkeyPressed += (s, keys) =>
				{
					BringToFront();
				};
				_keyboard = Mvx.Resolve<IKeyboardService>();
			}
			catch (MvxIoCResolveException mxicrex)
			{
				BugHandler.Report(new DorsaTiaException(nameof(mxicrex), mxicrex), null, false, true, true);
				throw;
			}
			// Subscriptions follow the current setting; the two Changed handlers add or remove
			// them later when the setting flips.
			if (_settings.EnableTripleCtrl) { _keyboard.CtrlTriplePressed += _keyboard_CtrlTriplePressed; }
			_settings.EnableTripleCtrlChanged += _settings_EnableTripleCtrlChanged;
			if (_settings.EnableCtrlCHoldDown) { _keyboard.CtrlCHoldDown += _keyboard_CtrlCHoldDown; }
			_settings.EnableCtrlCHoldDownChanged += _settings_EnableCtrlCHoldDownChanged;
		}

		private void _keyboard_CtrlTriplePressed(object sender, EventArgs e)
		{
			ToggleWindow();
		}

		private void _keyboard_CtrlCHoldDown(object sender, EventArgs e)
		{
			BringToFront();
		}

		/// <summary>
		/// Topmost is switched on to pull the window above other applications, the native
		/// foreground, active and topmost calls follow, and after a 50 ms pause on the calling
		/// thread Activate runs. Topmost is then cleared unless StayOnTop is set.
		/// </summary>
		public void BringToFront()
		{
			if (GetWindowHandle() == IntPtr.Zero) { return; }
			try
			{
				if (!IsVisible) { Show(); }
				if (WindowState == WindowState.Minimized) { WindowState = WindowState.Normal; }
				Topmost = true;
				NativeMethods.SetForegroundWindow32(GetWindowHandle());
				NativeMethods.SetActiveWindow(GetWindowHandle());
				NativeMethods.MakeTopmost(GetWindowHandle());
				System.Threading.Thread.Sleep(50);
				Activate();
				if (_settings == null || !_settings.StayOnTop) { Topmost = false; }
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
				// Shown in the taskbar or kept on top: focus goes back to the last target
				// application. Only when hidden from the taskbar and not on top is the window
				// hidden.
				if (!_settings.HideFromTaskbar || _settings.StayOnTop)
				{
					_window.ReactivateLastTargetApp(null, false);
				}
				else
				{
					Hide();
				}
			}
			catch (Exception ex)
			{
				BugHandler.Report(ex, null, true, true, true);
			}
		}

		/// <summary>
		/// Pressing Ctrl three times swaps the state: if any application window has focus it gives
		/// focus away or hides, otherwise this window comes to the front.
		/// </summary>
		private void ToggleWindow()
		{
			if (IsAnyWindowForeground())
			{
				ReactivateOrHide();
			}
			else
			{
				BringToFront();
			}
		}

		/// <summary>
		/// Without a taskbar entry, HideWhenInactive makes the code clear the title and enable
		/// ShowInTaskbar just for the minimise, then remove the entry again. Otherwise the window
		/// is simply hidden.
		/// </summary>
		public void MinimizeWindow()
		{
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
			SaveWindowLayout();
		}

		/// <summary>
		/// The bounds are truncated to int and must lie wholly inside a single screen's working
		/// area. For example, Left = -10 on a primary screen starting at 0 fails even when most of
		/// the window is visible.
		/// </summary>
		private bool IsWindowOnScreen()
		{
			var s = Forms.Screen.AllScreens
				.Select(screen => new { Screen = screen, WindowBounds = new System.Drawing.Rectangle((int)Left, (int)Top, (int)Width, (int)Height) })
				.Where(screen => screen.Screen.WorkingArea.Contains(screen.WindowBounds))
				.Select(screen => screen.Screen);
			return s.Any();
		}

		public void ApplyWindowLayout(bool resetEverything)
		{
			#region Check/load settings

			// Settings may be resolved here when this method is called before InitSettings has
			// run; if none can be resolved, the call is reported and returns without changes.
			if (_settings == null)
			{
				Mvx.TryResolve(out _settings);
				if (_settings == null) { BugHandler.Report(new DorsaTiaException("Could not restore window because settings are not initialised."), null, true, true, true); return; }
			}

			// Breadcrumb trail for the error report. Each step appends its name, so the text at
			// the time of an exception shows the last step reached, e.g.
			// "ApplyWindowLayout(resetEverything=True): StayOnTop && StayOnTopChanged".
			var s = $"{nameof(ApplyWindowLayout)}({nameof(resetEverything)}={resetEverything}): ";

			#endregion

			try
			{
				#region Special reset

				s += $"{nameof(_settings.StayOnTop)}";
				Topmost = _settings.StayOnTop;
				s += $" && {nameof(_settings.StayOnTopChanged)}";
				_settings.StayOnTopChanged += _settings_StayOnTopChanged;

				s += $" && {nameof(_settings.HideFromTaskbar)}";
				ShowInTaskbar = !_settings.HideFromTaskbar;
				s += $" && {nameof(_settings.HideFromTaskbarChanged)}";
				_settings.HideFromTaskbarChanged += (object sender, ValueChangedEventArgs<bool> e) => { ShowInTaskbar = !e.Value; };

				s += $" && {nameof(_settings.StartMinimized)}";
				// StartMinimized is honoured only on a full reset, so later calls never collapse a
				// visible window.
				if (resetEverything)
				{
					if (_settings.StartMinimized) { Visibility = Visibility.Collapsed; }
				}

				#endregion

				#region Resize + Location

				// Mini vs. Maxi
				if (_settings.DesktopUi == DesktopUi.Mini)
				{
					s += $" && {nameof(MinWidth)}";
					MinWidth = _settings.DesktopMinWidthMiniDefault;
					s += $" && {nameof(MinHeight)}";
					MinHeight = _settings.DesktopMinHeightMiniDefault;
					s += $" && {nameof(Left)}";
					Left = _settings.DesktopLeftMini;
					s += $" && {nameof(Top)}";
					Top = _settings.DesktopTopMini;
					s += $" && {nameof(Width)}";
					Width = _settings.DesktopWidthMini;
					s += $" && {nameof(Height)}";
					Height = _settings.DesktopHeightMini;
				}
				else
				{
					s += $" && {nameof(MinWidth)}";
					MinWidth = _settings.DesktopMinWidthDefault;
					s += $" && {nameof(MinHeight)}";
					MinHeight = _settings.DesktopMinHeightDefault;
					s += $" && {nameof(Left)}";
					Left = _settings.DesktopLeft;
					s += $" && {nameof(Top)}";
					Top = _settings.DesktopTop;
					s += $" && {nameof(Width)}";
					Width = _settings.DesktopWidth;
					s += $" && {nameof(Height)}";
					Height = _settings.DesktopHeight;
				}

				// Keep the stored values if the window lies within a screen's working area
				if (IsWindowOnScreen()) { return; }

				// Reset to defaults (otherwise the window might be off-screen)
				s += " && !valid: use default";

				s += $" && {nameof(Left)}";
				Left = _settings.DesktopLeftDefault;
				s += $" && {nameof(Top)}";
				Top = _settings.DesktopTopDefault;
				s += $" && {nameof(Width)}";
				Width = _settings.DesktopUi == DesktopUi.Mini ? _settings.DesktopWidthMiniDefault : _settings.DesktopWidthDefault;
				s += $" && {nameof(Height)}";
				Height = _settings.DesktopUi == DesktopUi.Mini ? _settings.DesktopHeightMiniDefault : _settings.DesktopHeightDefault;

				s += $" && {nameof(SaveWindowLayout)}";
				// The stored values are saved only on the fallback path; a valid stored layout
				// returns early and is not written back.
				SaveWindowLayout();

				#endregion
			}
			catch (Exception ex)
			{
				BugHandler.Report(ex, s, true, true, true);
			}
		}

		/// <summary>
		/// Called on every move and returns silently until settings are available. Geometry is
		/// written to the set for the active DesktopUi; values outside Default and Mini store
		/// nothing.
		/// </summary>
		public void SaveWindowLayout()
		{
			if (_settings == null)
			{
				return;
			}
			try
			{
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
			catch (SQLite.SQLiteException sqlex)
			{
				// Only SQLite errors are caught and reported here; any other exception propagates
				// to the caller.
				BugHandler.Report(sqlex, nameof(SaveWindowLayout), true, true, true);
			}
		}

		#endregion

		#region Event-handlers

		/// <summary>
		/// Adds or removes the triple-Ctrl subscription to match the new setting value.
		/// </summary>
		private void _settings_EnableTripleCtrlChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			if (e.Value)
			{
				_keyboard.CtrlTriplePressed += _keyboard_CtrlTriplePressed;
			}
			else
			{
				_keyboard.CtrlTriplePressed -= _keyboard_CtrlTriplePressed;
			}
		}

		private void _settings_EnableCtrlCHoldDownChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			if (e.Value)
			{
				_keyboard.CtrlCHoldDown += _keyboard_CtrlCHoldDown;
			}
			else
			{
				_keyboard.CtrlCHoldDown -= _keyboard_CtrlCHoldDown;
			}
		}

		private void _settings_StayOnTopChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			Topmost = e.Value;
		}

		private void _settings_HideFromTaskbarChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			ShowInTaskbar = !e.Value;
		}

		#endregion
	}
}
