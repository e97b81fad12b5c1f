/*
 * Tries to open a URL, with an optional dialog caption and message.
 */
namespace DorsaTia.Core.Services
{
    public interface IBrowsingService
    {
        void TryToOpenUrl(string url, string dialogCaption = null, string dialogMessage = null);
    }
}
