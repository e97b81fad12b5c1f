using System;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface IConnectivityService
    {
        event EventHandler<EventArgs> Changed;

        bool IsWifiConnected { get; }
        bool IsInOfflineMode { get; }

        Task<bool> HasInternetConnectionAsync();
    }
}
