using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DorsaTia.Core.Licensing
{
    /// <summary>
    /// Synchronous licence key checks. A key has the format of LicensingDesktopService's template:
    /// eight groups of five letters or digits joined by dashes. No giveaway key or e-mail is known
    /// to this build, so none is accepted as one.
    /// </summary>
    public static class SyncManager
    {
        private static readonly Regex KeyFormat = new Regex("^[a-zA-Z0-9]{5}(-[a-zA-Z0-9]{5}){7}$");
        private static readonly HashSet<string> GiveAwayKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> GiveAwayEmails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static bool IsTestLicenseKey_Sync(string key)
        {
            return key != null && KeyFormat.IsMatch(key.Trim());
        }

        public static bool IsGiveAwayLicenseKey_Sync(string key)
        {
            return key != null && GiveAwayKeys.Contains(key.Trim());
        }

        public static bool IsGiveAwayEmail_Sync(string email)
        {
            return email != null && GiveAwayEmails.Contains(email.Trim());
        }
    }
}
