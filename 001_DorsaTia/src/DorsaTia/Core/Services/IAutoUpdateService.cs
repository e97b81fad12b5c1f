/*
 * Checks asynchronously for updates and exposes the new version and a message; the update can be
 * skipped, postponed or run.
 */
using System;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface IAutoUpdateService
    {
        Version NewVersion { get; }
        string Message { get; }
        Task<bool> CheckForUpdatesAsync();
        void Skip();
        void RemindMeLater();
        void Update();
    }
}
