/*
 * A WPF window that comes forward or steps aside in response to a global hotkey, a triple Ctrl
 * press or a held Ctrl+C, each reported by services resolved from the MvvmCross container. The
 * native handle is captured when the window's source is created. Services are resolved and events
 * subscribed on first activation. Settings change events then add or remove the keyboard
 * subscriptions at runtime. _reallyClosing becomes true once closing starts and is read through
 * IsClosingRequested.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using System.Windows.Interop;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace Overlay
{
	public sealed partial class HotkeyWindow: DraggableWindow
	{
		/// <summary>
		/// OnActivated can fire many times, so this flag makes service resolution and event
		/// subscription happen only on the first one.
		/// </summary>
		bool _windowLoaded;
		IWindowService _windowService;
		ISettingsService _settingsService;
		IHotkeyService _hotkeyService;
		IKeyboardService _keyboardService;
		/// <summary>
		/// Stays Zero until OnSourceInitialized runs, and ShowAndActivate returns early while it is
		/// Zero.
		/// </summary>
		IntPtr _handle = IntPtr.Zero;
		bool _reallyClosing = false;

		public HotkeyWindow ()
		{
			InitializeComponent();
			System.Windows.Forms.Application.EnableVisualStyles();
		}

		public IntPtr GetWindowHandle()
		{
			return _handle;
		}

		void SetHandle(IntPtr handle)
		{
			_handle = handle;
		}

		public bool IsClosingRequested()
		{
			return _reallyClosing;
		}

		void SetReallyClosing(bool value)
		{
			_reallyClosing = value;
		}

		public static bool IsAnyWindowForeground()
		{
			// True when the Win32 foreground window belongs to any window of this application, not
			// only this one.
			return Application.Current.Windows.OfType<Window>().Any(w =>
				NativeMethods.GetForegroundWindow32() == new WindowInteropHelper(w).Handle);
		}

		protected override void OnSourceInitialized(EventArgs eventArgs)
		{
			base.OnSourceInitialized(eventArgs);
			SetHandle(new WindowInteropHelper(this).Handle);
		}

		protected override void OnActivated(EventArgs eventArgs)
		{
			if (!_windowLoaded)
			{
				_windowLoaded = true;
				// Until this runs the service fields are null, so the methods that read settings
				// need the window to have been activated once.
				InitializeVuStateAndEvents();
			}
			base.OnActivated(eventArgs);
		}


		protected override void OnClosing(CancelEventArgs eventArgs)
		{
			_reallyClosing = true;
			base.OnClosing(eventArgs);
		}


		void InitializeVuStateAndEvents()
		{
			_windowService = Mvx.Resolve<IWindowService>();
			_settingsService = Mvx.Resolve<ISettingsService>();
			_hotkeyService = Mvx.Resolve<IHotkeyService>();
			_hotkeyService.GlobalHotkeyPressed += (sender, key) => ShowAndActivate();
			_keyboardService = Mvx.Resolve<IKeyboardService>();
			SubscribeKeyboardEvents();
		}

		void SubscribeKeyboardEvents ()
		{
			if (_settingsService.EnableTripleCtrl)
			{
				_keyboardService.CtrlTriplePressed += OnCtrlTriplePressed;
			}
			// Subscribed whether or not the feature is enabled now, so turning it on later can
			// attach the keyboard handler.
			_settingsService.EnableTripleCtrlChanged += OnEnableTripleCtrlChanged;
			if (_settingsService.EnableCtrlCHoldDown)
			{
				_keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
			}
			_settingsService.EnableCtrlCHoldDownChanged += OnEnableCtrlCHoldDownChanged;
		}

		void OnCtrlTriplePressed(object sender, EventArgs e)
		{
			ToggleWindow();
		}

		void OnCtrlCHoldDown(object sender, EventArgs e)
		{
			ShowAndActivate();
		}

		#region Window Handling

		public void HideOrReactivateTarget()
		{
			// If the window stays in the taskbar or on top, focus goes back to the last target app
			// and the window is not hidden.
			if (_settingsService.HideFromTaskbar == false || _settingsService.StayOnTop == true)
				_windowService.ReactivateLastTargetApp(null, false);
			else
				Hide();
		}

		public void ShowAndActivate()
		{
			if (GetWindowHandle() == IntPtr.Zero)
				return;

			if (!IsVisible)
				Show();

			if (WindowState == WindowState.Minimized)
				WindowState = WindowState.Normal;

			Topmost = true;
			NativeMethods.SetForegroundWindow32(GetWindowHandle());
			NativeMethods.SetActiveWindow(GetWindowHandle());
			NativeMethods.MakeTopmost(GetWindowHandle());

			// Blocks the calling thread for 50 ms between the native foreground calls and WPF's
			// Activate.
			Thread.Sleep(50);

			Activate();

			// Topmost was only forced on to bring the window forward, and it is dropped again
			// unless StayOnTop is set.
			if (!_settingsService.StayOnTop)
				Topmost = false;
		}

		void ToggleWindow()
		{
			if (IsAnyWindowForeground())
			{
				HideOrReactivateTarget();
			}
			else
			{
				ShowAndActivate();
			}
		}

		public void MinimizeOrHide()
		{
			if (ShowInTaskbar)
			{
				WindowState = WindowState.Minimized;
			}
			else
			{
				if (_settingsService.HideWhenInactive)
				{
					// The window is put in the taskbar just long enough to be minimized and then
					// taken out, so it ends up minimized with no taskbar entry.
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
		#endregion

		public bool IsWindowOnAnyScreen()
		{
			// Pairs every screen with the same window rectangle, whose double coordinates are
			// truncated to int. The result is true only if some working area wholly contains it,
			// so a window at Left -10 on one screen starting at 0 gives false.
			var screenBounds = 
				from screen in System.Windows.Forms.Screen.AllScreens
				select new {
					Screen = screen,
					WindowBounds = new System.Drawing.Rectangle(
						(int)this.Left,
						(int)this.Top,
						(int)this.Width,
						(int)this.Height) };

			return screenBounds.Where (screen => screen.Screen.WorkingArea.Contains (screen.WindowBounds))
				.Select (screen => screen.Screen).Any ();
		}


		void OnEnableTripleCtrlChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			// Follows the setting, attaching the handler when it turns on and detaching it when it
			// turns off.
			if (e.Value)
			{
				_keyboardService.CtrlTriplePressed += OnCtrlTriplePressed;
			}
			else
			{
				_keyboardService.CtrlTriplePressed -= OnCtrlTriplePressed;
			}
		}

		void OnEnableCtrlCHoldDownChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			if (e.Value)
			{
				_keyboardService.CtrlCHoldDown += OnCtrlCHoldDown;
			}
			else
			{
				_keyboardService.CtrlCHoldDown -= OnCtrlCHoldDown;
			}
		}

	}
}
