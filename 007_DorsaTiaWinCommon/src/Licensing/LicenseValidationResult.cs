/*
 * Holds the outcome of a license check and, when one is given, the expiration date.
 */
using System;

namespace DorsaTia.Win.Common.Licensing
{
    public class LicenseValidationResult
    {
        /// <summary>
        /// ExpirationDate keeps default(DateTime), which is DateTime.MinValue, when this
        /// constructor is used.
        /// </summary>
        public LicenseValidationResult(LicenseValidationStatus licenseValidationStatus)
        {
            LicenseValidationStatus = licenseValidationStatus;
        }

        public LicenseValidationResult(LicenseValidationStatus licenseValidationStatus, DateTime expirationDate)
        {
            LicenseValidationStatus = licenseValidationStatus;
            ExpirationDate = expirationDate;
        }

        public LicenseValidationStatus LicenseValidationStatus { get; private set; }

        public DateTime ExpirationDate { get; private set; }
    }
}
