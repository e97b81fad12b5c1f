/*
 * Reports offline mode and checks asynchronously for an internet connection.
 */
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface IConnectivityService
    {
        bool IsInOfflineMode { get; }

        Task<bool> HasInternetConnectionAsync();
    }
}
