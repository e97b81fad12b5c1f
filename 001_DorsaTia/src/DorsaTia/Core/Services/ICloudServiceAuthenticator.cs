/*
 * Requests auth for a cloud service, returning a string, and handles the response, either directly
 * or from a URL.
 */
namespace DorsaTia.Core.Services
{
    public interface ICloudServiceAuthenticator
    {
        string RequestAuth(ICloudService cloudService);
        void HandleAuthResponse(ICloudService cloudService);
        void HandleAuthResponseUrl(ICloudService cloudService, string url);
    }
}
