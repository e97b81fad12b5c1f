/*
 * Event arguments built with the new connection state when DropboxServiceBase raises
 * CloudConnectionChanged.
 */
using System;

namespace DorsaTia.Core.Services
{
    public class CloudConnectionChangedEventArgs : EventArgs
    {
        public CloudConnectionChangedEventArgs(bool connected)
        {
        }
    }
}
