/*
 * Sends exception reports to BugSense after the base reporting has run. A missing handler throws
 * only after base reporting is done. Inside the guarded block, breadcrumbs are left first: a
 * warning marker, then any custom message. Next, the user id is set from the licensing email, then
 * the exception text is added as a breadcrumb before the send. Any failure in that block is
 * swallowed, so a working handler never lets reporting throw.
 */
using BugSense;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Windows.Common.Licensing;
using JanZeman.Com.System;
using MvvmCross.Platform;
using System;
using System.Threading.Tasks;

namespace DorsaTia.Windows.Desktop.Services
{
    public class ReportingDesktopService : ReportingServiceBase, IReportingService
    {
        private readonly BugSenseHandler bugSenseHandler;

        public ReportingDesktopService(IAnalyticsService analyticsService) : base(analyticsService)
        {
            this.bugSenseHandler = BugSenseHandler.Instance;
        }

        public override async Task ReportBugAsync(Exception ex, bool warningOnly = true, bool analyticsToo = true, string customMessage = null, bool breakIfAttached = true)
        {
			await base.ReportBugAsync(ex, warningOnly, analyticsToo, customMessage, breakIfAttached);

			// This check comes after the base call, so base reporting has already happened even
			// when this throws.
			if (this.bugSenseHandler == null)
                throw new DorsaTiaException("BugSense API key not registered. Restart the application.");

            try
            {
                // leaving breadcrumbs shows more behind an exception
                string breadcrumbType = warningOnly
                    ? DevMessageType.Warning.ToString()
                    : DevMessageType.Error.ToString();
                // Only warnings get a type breadcrumb. Errors carry their type only through the
                // SendExceptionAsync arguments.
                if (warningOnly) this.bugSenseHandler.LeaveBreadCrumb(breadcrumbType);
                if (!string.IsNullOrEmpty(customMessage)) this.bugSenseHandler.LeaveBreadCrumb(customMessage);

                // With no email, the user identifier is left as it was. It is not cleared.
                string userId = TryToGetUserId();
                if (!string.IsNullOrEmpty(userId))
                    this.bugSenseHandler.UserIdentifier = userId;

                // The exception's text from Exploit is the last breadcrumb before the exception is
                // sent.
                this.bugSenseHandler.LeaveBreadCrumb(ex.Exploit());
                await this.bugSenseHandler.SendExceptionAsync(ex, breadcrumbType, breadcrumbType);
            }
            catch { }
        }

        /// <summary>
        /// Builds licensing settings from a new FileManager and services resolved from Mvx, loads
        /// them and returns the email. Any exception, such as an unregistered service or a failed
        /// load, gives null instead.
        /// </summary>
        private static string TryToGetUserId()
        {
            try
            {
                var settings = new LicensingSettings(
                    new FileManager(),
                    Mvx.Resolve<IEncryptionService>(),
                    Mvx.Resolve<IFileService>());
                settings.Load();
                return settings.Email;
            }
            catch (Exception) { return null; }
        }
    }
}
