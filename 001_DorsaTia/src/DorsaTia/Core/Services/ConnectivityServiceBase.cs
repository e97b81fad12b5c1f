/*
 * Connectivity checks based only on whether any network interface is available; the async method
 * wraps the same answer in a completed task.
 */
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public abstract class ConnectivityServiceBase
    {
        public bool IsInOfflineMode
        {
            get { return !NetworkInterface.GetIsNetworkAvailable(); }
        }

        public Task<bool> HasInternetConnectionAsync()
        {
            return Task.FromResult(NetworkInterface.GetIsNetworkAvailable());
        }
    }
}
