namespace DorsaTia.Win.Common.Licensing
{
    public enum LicenseValidationStatus
    {
        Invalid,
        Valid,
        Expired,
    }
}
