/*
 * CheckForUpdatesAsync first honours any stored remind-after time, then downloads and parses the
 * info. Only when it finds a newer version that was not skipped does it set NewVersion and
 * Message. Skip and RemindMeLater write the user's choice under the current user's registry key,
 * and the next check reads it again; Skip does nothing until a check has set NewVersion.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using DorsaTia.Core.Services;
using DorsaTia.Product;
using DorsaTia.Windows.Common.Licensing;
using Microsoft.Win32;

namespace DorsaTia.UI.Common.AutoUpdate
{
    /// <summary>
    /// Reads the update info (an XML file with Version and Message elements) and offers a version
    /// newer than this one, unless the user skipped that version or asked to be reminded later.
    /// Those choices are kept under ProductInfo.RegistryDesktopAutoupdate.
    /// </summary>
    public class AutoUpdater
    {
        /// <summary>
        /// RemindMeLater pauses checks for this many days from now, in UTC.
        /// </summary>
        private const int RemindAfterDays = 7;

        private readonly string sourceUrl;
        private readonly IAnalyticsService analyticsService;

        public AutoUpdater(string sourceUrl, LicensingSettings licensingSettings, LicensingManager licensingManager, IAnalyticsService analyticsService)
        {
            this.sourceUrl = sourceUrl;
            this.analyticsService = analyticsService;
        }

        public Version NewVersion { get; private set; }

        public string Message { get; private set; }

        public async Task<bool> CheckForUpdatesAsync()
        {
            DateTime remindAfter;
            // The time is written in the round-trip "o" format and parsed with RoundtripKind, so
            // it comes back as UTC; a missing or unreadable value fails TryParse, and the check
            // goes on.
            if (DateTime.TryParse(ReadValue("RemindAfter"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out remindAfter) && remindAfter > DateTime.UtcNow)
                return false;

            XDocument info;
            try
            {
                // Any download or XML error is sent to analytics, if a service was given, and
                // counts as no update.
                using (var client = new HttpClient())
                    info = XDocument.Parse(await client.GetStringAsync(sourceUrl));
            }
            catch (Exception ex)
            {
                analyticsService?.ReportError(ex.Message);
                return false;
            }

            Version version;
            // Example: with ProductInfo.Version "1.2.0", a Version of 1.3 is offered unless "1.3"
            // was skipped, while 1.2.0, a missing element or text that does not parse returns
            // false.
            if (!Version.TryParse((string)info.Descendants("Version").FirstOrDefault(), out version)
                || version <= new Version(ProductInfo.Version) || version.ToString() == ReadValue("SkippedVersion"))
                return false;

            NewVersion = version;
            Message = (string)info.Descendants("Message").FirstOrDefault();
            return true;
        }

        public void Skip()
        {
            if (NewVersion != null)
                WriteValue("SkippedVersion", NewVersion.ToString());
        }

        public void RemindMeLater()
        {
            WriteValue("RemindAfter", DateTime.UtcNow.AddDays(RemindAfterDays).ToString("o", CultureInfo.InvariantCulture));
        }

        private static string ReadValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ProductInfo.RegistryDesktopAutoupdate))
                return key?.GetValue(name) as string;
        }

        private static void WriteValue(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(ProductInfo.RegistryDesktopAutoupdate))
                key.SetValue(name, value);
        }
    }
}
