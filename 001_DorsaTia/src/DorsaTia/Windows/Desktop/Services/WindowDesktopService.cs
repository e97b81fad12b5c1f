/*
 * Follows the last active window through a WindowHook and can bring that window back to the
 * foreground. Changes the hook reports are raised again as TargetAppChanged, with this service as
 * sender. IsActiveWindow is stored locally and set only through the protected setter. The explicit
 * interface event and fire method pass through to the base class.
 */
using System;
using System.Diagnostics;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Win.Common.Native;

namespace DorsaTia.Windows.Desktop.Services
{
    public class WindowDesktopService : WindowServiceBase, IWindowService
    {
		private readonly WindowHook windowHook;

		private bool isActiveWindow;

        public WindowDesktopService()
        {
            this.windowHook = new WindowHook();
            // The lambda uses a null check, so hook changes with no subscribers are simply
            // dropped.
            this.windowHook.ActiveWindowChanged += (sender, args) => this.TargetAppChanged?.Invoke(this, args);
        }

        public override event TargetAppChangedEventHandler TargetAppChanged;

		#region Properties
        public override string LastTargetApp
        {
            get { return this.windowHook.LastActiveWindowName; }
		}

		public override bool IsActiveWindow
		{
			get { return this.isActiveWindow; }
			protected set { this.isActiveWindow = value; }
		}
		#endregion

		#region Methods

		public override void ReactivateLastTargetApp (string windowNameToDoubleCheck = null, bool forceShowNormal = false)
		{
			// When a name is given, it must match the hook's last window name, ignoring case:
			// "notepad" matches "Notepad". Otherwise the method returns and nothing is focused.
			if (!string.IsNullOrEmpty (windowNameToDoubleCheck))
				if (!windowNameToDoubleCheck.Equals (this.windowHook.LastActiveWindowName, StringComparison.OrdinalIgnoreCase))
					return;

			// The window is restored to normal first, so a minimized or maximized window shows
			// normally before it is focused.
			if (forceShowNormal)
				NativeMethods.ShowWindow32 (this.windowHook.LastActiveWindowHandle, (short)CmdShow.ShowNormal);

			NativeMethods.SetForegroundWindow32 (this.windowHook.LastActiveWindowHandle);
			Debug.WriteLine (">>> Focus: " + this.windowHook.LastActiveWindowName + " (" + this.windowHook.LastActiveWindowHandle + ") <<<");
		}

		/// <summary>
		/// Interface subscribers attach to the base event, so FireIsActiveWindowChanged reaches
		/// them.
		/// </summary>
		event EventHandler<bool> IWindowService.IsActiveWindowChanged
		{
			add { base.IsActiveWindowChanged += value; }
			remove { base.IsActiveWindowChanged -= value; }
		}

		void IWindowService.FireIsActiveWindowChanged (bool isActive)
		{
			base.FireIsActiveWindowChanged (isActive);
		}
		#endregion
	}
}
