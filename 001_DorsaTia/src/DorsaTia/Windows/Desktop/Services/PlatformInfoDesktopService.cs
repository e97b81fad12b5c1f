/*
 * Supplies desktop platform details for analytics. The platform name is a fixed string, and
 * Dropbox detection looks at running processes each time it is read. The resolution, language,
 * color depth and encoding fields are readonly and are never assigned in this class, so they read
 * as null. Neither resolution-changed event is raised here, and OnTracking has no body.
 */
using DorsaTia.Core.Analytics;
using DorsaTia.Core.Services;
using System;
using System.Diagnostics;

namespace DorsaTia.Windows.Desktop.Services
{
	public class PlatformInfoDesktopService : PlatformInfoServiceBase, IPlatformInfoService
    {
		#region Fields
		private readonly ScreenSize? viewPortResolution;
		private readonly ScreenSize? screenResolution;
		private readonly string userLanguage;
		private readonly int? screenColorDepthBits;
		private readonly string documentEncoding;
		#endregion

		#region Events
		public event EventHandler<object> ViewPortResolutionChanged;

		public event EventHandler<object> ScreenResolutionChanged;
		#endregion

		#region Properties
		public string PlatformName
		{
			get { return "Vu"; }
		}

		public override bool HasDropboxClientRunning
		{
			// Each read queries the process list by name again, and any match at all counts as
			// running.
			get { return Process.GetProcessesByName("DropboxHelper").Length != 0; }
		}

		public ScreenSize? ViewPortResolution
		{
			get { return this.viewPortResolution; }
		}

		public ScreenSize? ScreenResolution
		{
			get { return this.screenResolution; }
		}

		public string UserLanguage
		{
			get { return this.userLanguage; }
		}

		public int? ScreenColorDepthBits
		{
			get { return this.screenColorDepthBits; }
		}

		public string DocumentEncoding
		{
			get { return this.documentEncoding; }
		}
		#endregion

		#region IPlatformInfoService Members

		public void OnTracking()
		{
		}

		#endregion

		/// <summary>
		/// The interface member is forwarded to the base implementation.
		/// </summary>
		string IPlatformInfoService.AnonymousClientId { get => base.AnonymousClientId; }
	}
}
