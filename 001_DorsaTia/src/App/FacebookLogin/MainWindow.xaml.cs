using DorsaTia.Core;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using SQLite;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace App.FacebookLogin
{
	public sealed partial class MainWindow : DraggableWindow
	{
		private ISettingsService settingsService;

		private IWindowService windowService;

		private IHotkeyService hotkeyService;

		private IKeyboardService keyboardService;

		/// <summary>
		/// Zero until OnSourceInitialized stores the real handle; ActivateWindow does nothing while
		/// it is Zero.
		/// </summary>
		private IntPtr windowHandle;

		/// <summary>
		/// True only while OnClosing runs; ActivateWindow and DismissWindow return without effect
		/// during that time.
		/// </summary>
		private bool closingRequested;

		/// <summary>
		/// Exceptions during construction go to the application's HandleException and are not
		/// rethrown, so Title may stay unset.
		/// </summary>
		public MainWindow()
		{
			try
			{
				InitializeComponent();
				System.Windows.Forms.Application.EnableVisualStyles();
				base.Title = LocalizedStrings.asu(1017258028);
			}
			catch (System.Exception exception)
			{
				((Desktop.DesktopApp)System.Windows.Application.Current).HandleException(exception);
			}
		}

		public IntPtr GetWindowHandle()
		{
			return this.windowHandle;
		}

		private void SetWindowHandle(IntPtr value)
		{
			this.windowHandle = value;
		}

		public bool IsClosingRequested()
		{
			return this.closingRequested;
		}

		private void SetClosingRequested(bool value)
		{
			this.closingRequested = value;
		}

		public static bool IsAnyWindowForeground()
		{
			// True when any window of the application is in the foreground, not only this one.
			return System.Windows.Application.Current.Windows.OfType<Window>().Any(item => item != null && NativeMethods.GetForegroundWindow32() == new WindowInteropHelper(item).Handle);
		}

		protected override void OnInitialized(System.EventArgs e)
		{
			base.OnInitialized(e);
			// Runs at initialization and again on every render pass.
			RenderWorkarounds.DisableContentRenderingOptimization(this);
		}

		protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			RenderWorkarounds.DisableContentRenderingOptimization(this);
		}

		protected override void OnSourceInitialized(System.EventArgs e)
		{
			base.OnSourceInitialized(e);
			this.SetWindowHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);
			this.ResolveServices();
			// true marks the startup call, the only one where StartMinimized collapses the window.
			this.ApplySettings(true);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			this.SetClosingRequested(true);
			e.Cancel = true;
			base.Visibility = System.Windows.Visibility.Hidden;
			// The close is cancelled, so the hidden window can be shown again.
			this.SetClosingRequested(false);
		}

		private void ResolveServices()
		{
			try
			{
				this.settingsService = Mvx.Resolve<ISettingsService>();
				this.windowService = Mvx.Resolve<IWindowService>();
				this.hotkeyService = Mvx.Resolve<IHotkeyService>();
				// This is an anonymous delegate, so this subscription cannot be removed later.
				this.hotkeyService.GlobalHotkeyPressed += delegate
				{
					this.ActivateWindow();
				};
				this.keyboardService = Mvx.Resolve<IKeyboardService>();
			}
			catch (MvxIoCResolveException exception)
			{
				BugHandler.Report(new DorsaTiaException(LocalizedStrings.asu(1017258011), exception), false, true, null);
				// The error is reported and rethrown, so keyboard events are not subscribed and
				// OnSourceInitialized fails.
				throw;
			}
			this.SubscribeKeyboardEvents();
		}

		private void SubscribeKeyboardEvents()
		{
			if (this.settingsService.EnableTripleCtrl)
			{
				this.keyboardService.CtrlTriplePressed += this.OnCtrlTriplePressed;
			}
			// The Changed handlers assume each change flips the value: a repeated true adds a
			// second subscription.
			this.settingsService.EnableTripleCtrlChanged += this.OnEnableTripleCtrlChanged;
			if (this.settingsService.EnableCtrlCHoldDown)
			{
				this.keyboardService.CtrlCHoldDown += this.OnCtrlCHoldDown;
			}
			this.settingsService.EnableCtrlCHoldDownChanged += this.OnEnableCtrlCHoldDownChanged;
		}

		private void OnCtrlTriplePressed(object sender, System.EventArgs e)
		{
			this.ToggleWindow();
		}

		private void OnCtrlCHoldDown(object sender, System.EventArgs e)
		{
			this.ActivateWindow();
		}

		public void ActivateWindow()
		{
			if (this.IsClosingRequested() || this.GetWindowHandle() == System.IntPtr.Zero)
			{
				return;
			}
			try
			{
				if (!base.IsVisible)
				{
					this.Show();
				}
				if (base.WindowState == System.Windows.WindowState.Minimized)
				{
					this.WindowState = System.Windows.WindowState.Normal;
				}
				this.Topmost = true;
				NativeMethods.SetForegroundWindow32(this.GetWindowHandle());
				NativeMethods.SetActiveWindow(this.GetWindowHandle());
				NativeMethods.MakeTopmost(this.GetWindowHandle());
				// Blocks the UI thread for 50 ms between forcing the window to the foreground and
				// calling Activate.
				System.Threading.Thread.Sleep(50);
				base.Activate();
				if (!this.settingsService.StayOnTop)
				{
					base.Topmost = false;
				}
			}
			catch (System.Exception exception)
			{
				BugHandler.Report(exception, true, true, null);
			}
		}

		public void DismissWindow()
		{
			if (this.IsClosingRequested())
			{
				return;
			}
			try
			{
				// The window is hidden only when it is out of the taskbar and not on top;
				// otherwise focus goes back to the last target app.
				if (this.settingsService.HideFromTaskbar && !this.settingsService.StayOnTop)
				{
					this.Hide();
					return;
				}
				this.windowService.ReactivateLastTargetApp(null, false);
			}
			catch (System.Exception exception)
			{
				BugHandler.Report(exception, true, true, null);
			}
		}

		private void ToggleWindow()
		{
			if (IsAnyWindowForeground())
			{
				this.DismissWindow();
				return;
			}
			this.ActivateWindow();
		}

		public void MinimizeToTaskbar()
		{
			if (base.ShowInTaskbar)
			{
				base.WindowState = System.Windows.WindowState.Minimized;
				return;
			}
			if (this.settingsService.HideWhenInactive)
			{
				// The title is cleared first, and ShowInTaskbar is true only while the state
				// changes to Minimized.
				base.Title = string.Empty;
				this.ShowInTaskbar = true;
				this.WindowState = System.Windows.WindowState.Minimized;
				this.ShowInTaskbar = false;
				return;
			}
			this.Hide();
		}

		protected override void OnMoved(System.EventArgs e)
		{
			base.OnMoved(e);
			// Every move writes the bounds to settings.
			this.SaveWindowBounds();
		}

		private bool IsOnAnyScreen()
		{
			// The whole window must fit in one working area, with bounds truncated to int: with a
			// working area of 0,0,1920,1040, Left 1800 and Width 300 end at 2100 and fail.
			var pairs = System.Windows.Forms.Screen.AllScreens.Select(screen => new Tuple<System.Windows.Forms.Screen, Rectangle>(screen, new Rectangle((int)base.Left, (int)base.Top, (int)base.Width, (int)base.Height)));
			var source = pairs.Where(pair => pair.Item1.WorkingArea.Contains(pair.Item2));
			return source.Select(pair => pair.Item1).Any();
		}

		public void ApplySettings(bool overrideTopmost)
		{
			// A failure at any step is reported and the remaining steps are skipped. Each call
			// adds new Changed handlers.
			try
			{
				this.Topmost = this.settingsService.StayOnTop;
				this.settingsService.StayOnTopChanged += delegate(object sender, DorsaTia.Core.Services.ValueChangedEventArgs<bool> e)
				{
					base.Topmost = e.Value;
				};
				this.ShowInTaskbar = !this.settingsService.HideFromTaskbar;
				this.settingsService.HideFromTaskbarChanged += this.OnHideFromTaskbarChanged;
				if (overrideTopmost)
				{
					if (this.settingsService.StartMinimized)
					{
						this.Visibility = System.Windows.Visibility.Collapsed;
					}
				}
				if (this.settingsService.DesktopUi == DesktopUi.Mini)
				{
					base.MinWidth = this.settingsService.DesktopMinWidthMiniDefault;
					base.MinHeight = this.settingsService.DesktopMinHeightMiniDefault;
					base.Left = this.settingsService.DesktopLeftMini;
					base.Top = this.settingsService.DesktopTopMini;
					base.Width = this.settingsService.DesktopWidthMini;
					base.Height = this.settingsService.DesktopHeightMini;
				}
				else
				{
					base.MinWidth = this.settingsService.DesktopMinWidthDefault;
					base.MinHeight = this.settingsService.DesktopMinHeightDefault;
					base.Left = this.settingsService.DesktopLeft;
					base.Top = this.settingsService.DesktopTop;
					base.Width = this.settingsService.DesktopWidth;
					base.Height = this.settingsService.DesktopHeight;
				}
				// Out-of-screen bounds are replaced by the defaults, which are then saved so the
				// next start uses them.
				if (!this.IsOnAnyScreen())
				{
					base.Left = this.settingsService.DesktopLeftDefault;
					base.Top = this.settingsService.DesktopTopDefault;
					base.Width = (this.settingsService.DesktopUi != DesktopUi.Mini) ? this.settingsService.DesktopWidthDefault : this.settingsService.DesktopWidthMiniDefault;
					base.Height = (this.settingsService.DesktopUi != DesktopUi.Mini) ? this.settingsService.DesktopHeightDefault : this.settingsService.DesktopHeightMiniDefault;
					this.SaveWindowBounds();
				}
			}
			catch (System.Exception exception)
			{
				BugHandler.Report(exception, true, true, null);
			}
		}

		public void SaveWindowBounds()
		{
			if (this.settingsService == null)
			{
				return;
			}
			try
			{
				// Only the Default and Mini layouts have stored bounds; any other value saves
				// nothing.
				switch (this.settingsService.DesktopUi)
				{
				case DesktopUi.Default:
					this.settingsService.DesktopLeft = base.Left;
					this.settingsService.DesktopTop = base.Top;
					this.settingsService.DesktopWidth = base.Width;
					this.settingsService.DesktopHeight = base.Height;
					break;
				case DesktopUi.Mini:
					this.settingsService.DesktopLeftMini = base.Left;
					this.settingsService.DesktopTopMini = base.Top;
					this.settingsService.DesktopWidthMini = base.Width;
					this.settingsService.DesktopHeightMini = base.Height;
					break;
				}
			}
			catch (SQLiteException exception)
			{
				// Only SQLite errors are caught here; other exceptions from the setters reach the
				// caller.
				BugHandler.Report(exception, true, true, LocalizedStrings.asu(1017257998));
			}
		}

		private void OnEnableTripleCtrlChanged(object sender, DorsaTia.Core.Services.ValueChangedEventArgs<bool> e)
		{
			if (e.Value)
			{
				this.keyboardService.CtrlTriplePressed += this.OnCtrlTriplePressed;
				return;
			}
			this.keyboardService.CtrlTriplePressed -= this.OnCtrlTriplePressed;
		}

		private void OnEnableCtrlCHoldDownChanged(object sender, DorsaTia.Core.Services.ValueChangedEventArgs<bool> e)
		{
			if (e.Value)
			{
				this.keyboardService.CtrlCHoldDown += this.OnCtrlCHoldDown;
				return;
			}
			this.keyboardService.CtrlCHoldDown -= this.OnCtrlCHoldDown;
		}

		private void OnStayOnTopChanged(object sender, DorsaTia.Core.Services.ValueChangedEventArgs<bool> e)
		{
			base.Topmost = e.Value;
		}

		private void OnHideFromTaskbarChanged(object sender, DorsaTia.Core.Services.ValueChangedEventArgs<bool> e)
		{
			this.ShowInTaskbar = !e.Value;
		}
	}
}
