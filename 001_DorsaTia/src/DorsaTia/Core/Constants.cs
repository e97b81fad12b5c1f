/*
 * String constants for Dropbox linking: two prompts about copying the address shown by Dropbox to
 * the clipboard, and two redirect addresses.
 */
namespace DorsaTia.Core
{
    public static class Constants
    {
        public const string TestClipboard = "Copy the address shown by Dropbox to the clipboard.";
        public const string CopyPasteCorrect = "The address was recognised. Press the button to finish.";
        public const string FakeRedirectUrl = "http://localhost/dorsatia/dropbox";
        public const string RedirectUrl = "https://auth.example/dropbox";
    }
}
