/*
 * Runs the inherited CheckDropboxChangesAsync on a new dedicated thread each time StartPolling is
 * called.
 */
using DorsaTia.Core.Services;
using System.Threading;

namespace DorsaTia.Shared.Services
{
    public class DropboxUniversalService : DropboxServiceBase, ICloudService
    {
        public override void StartPolling()
        {
            var pollingThread = new Thread(this.CheckDropboxChangesUniversalAsync);
            pollingThread.Start();
        }

        private void CheckDropboxChangesUniversalAsync()
        {
            this.CheckDropboxChangesAsync();
        }
    }
}
