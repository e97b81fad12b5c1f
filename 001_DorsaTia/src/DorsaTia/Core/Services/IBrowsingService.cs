namespace DorsaTia.Core.Services
{
    public interface IBrowsingService
    {
        void TryToOpenUrl(string url, string dialogCaption = null, string dialogMessage = null);
        void TryToOpenEmailClient(string address, string subject, string body);
    }
}
