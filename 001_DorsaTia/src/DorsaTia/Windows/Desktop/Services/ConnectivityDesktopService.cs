/*
 * Desktop IConnectivityService that answers the offline-mode and internet-connection queries by
 * forwarding them unchanged to ConnectivityServiceBase through explicit interface members.
 */
#region

using System;
using System.Threading.Tasks;
using DorsaTia.Core.Services;

#endregion

namespace DorsaTia.Windows.Desktop.Services
{
    public class ConnectivityDesktopService : ConnectivityServiceBase, IConnectivityService
    {
        public event EventHandler<EventArgs> Changed;

        public bool IsWifiConnected
        {
            get { return true; }
        }
        bool IConnectivityService.IsInOfflineMode { get { return base.IsInOfflineMode; } }
        Task<bool> IConnectivityService.HasInternetConnectionAsync() { return base.HasInternetConnectionAsync(); }
    }
}
