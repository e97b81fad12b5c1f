/*
 * Desktop update checking: checking, skipping and remind-later are handed to an AutoUpdater built
 * from the product's update-info URL and the desktop licensing objects. Installing an update only
 * opens the product's downloads page in a browser. The result of each check is copied into the
 * base class's NewVersion and Message, and the interface reads those back.
 */
#region

using System;
using System.Threading.Tasks;
using DorsaTia.Core.Services;
using DorsaTia.Product;
using DorsaTia.UI.Common.AutoUpdate;
using DorsaTia.Windows.Common.Licensing;

#endregion

namespace DorsaTia.Windows.Desktop.Services
{
    public class AutoUpdateDesktopService : AutoUpdateServiceBase, IAutoUpdateService
    {
        private readonly IBrowsingService browsingService;
        private readonly AutoUpdater autoUpdater;

        public AutoUpdateDesktopService(ILicensingService licensingService, IBrowsingService browsingService, IAnalyticsService analyticsService) : base(licensingService, analyticsService)
        {
            this.browsingService = browsingService;
            // The licensing service must be a LicensingDesktopService; any other implementation
            // makes this cast throw InvalidCastException.
            var desktopLicensingService = (LicensingDesktopService)licensingService;
            autoUpdater = new AutoUpdater(ProductInfo.AutoUpdateInfoUrl, desktopLicensingService.LicensingSettings, desktopLicensingService.LicensingManager, analyticsService);
        }

        public override async Task<bool> CheckForUpdatesAsync()
        {
            var response = await autoUpdater.CheckForUpdatesAsync();
            // These are copied after the await, so the values seen through the interface belong to
            // the most recently finished check.
            NewVersion = autoUpdater.NewVersion;
            Message = autoUpdater.Message;
            return response;
        }

        public override void Skip()
        {
            autoUpdater.Skip();
        }

        public override void RemindMeLater()
        {
            autoUpdater.RemindMeLater();
        }

        public override void Update()
        {
            browsingService.TryToOpenUrl(ProductInfo.DownloadsUrl);
        }

        Version IAutoUpdateService.NewVersion { get { return base.NewVersion; } }
        string IAutoUpdateService.Message { get { return base.Message; } }
    }
}
