/*
 * Groups fixed user-facing strings in nested static classes. Closing holds the status lines shown
 * while a license key and e-mail address are entered and checked, and Common holds the application
 * title. Being const, these values are compiled into every caller.
 */
namespace DorsaTia.UI.Common.Forms
{
    /// <summary>
    /// Texts of the key entry form.
    /// </summary>
    public static class Constants
    {
        public static class Closing
        {
            public const string WaitingForKey = "Enter your license key and e-mail address.";
            public const string InvalidKey = "The license key is not valid.";
            public const string InvalidEmail = "The e-mail address is not valid.";
            public const string KeyIsValid = "License key and e-mail address look valid.";
            public const string KeyIsInvalid = "License key or e-mail address is not valid.";
        }

        public static class Common
        {
            public const string AppTitle = "DorsaTia";
        }
    }
}
