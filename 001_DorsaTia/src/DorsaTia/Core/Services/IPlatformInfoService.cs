/*
 * Exposes an anonymous client id for the running platform.
 */
namespace DorsaTia.Core.Services
{
    public interface IPlatformInfoService
    {
        string AnonymousClientId { get; }
    }
}
