/*
 * Starts Dropbox change checking on a new thread, which runs the base class's
 * CheckDropboxChangesAsync.
 */
using System.Threading;
using MvvmCross.Platform.Platform;
using SQLite;
using DorsaTia.Core.Services;
using MvvmCross.Plugins.File;

namespace DorsaTia.Windows.Shared.Services
{
    public class DropboxUniversalService : DropboxServiceBase, ICloudService
    {
        public override void StartPolling()
        {
            // Each StartPolling call creates its own thread, so calling it twice runs two checks
            // at once.
            Thread dropboxThread = new Thread(CheckDropboxChangesUniversalAsync);
            dropboxThread.Start();
        }

        private void CheckDropboxChangesUniversalAsync()
        {
            base.CheckDropboxChangesAsync();
        }
    }
}
