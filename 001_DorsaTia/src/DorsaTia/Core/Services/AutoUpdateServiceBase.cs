/*
 * Abstract update checker: subclasses run the asynchronous check, set NewVersion and Message
 * through their protected setters, and implement skip, remind-later and update.
 */
using System;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public abstract class AutoUpdateServiceBase
    {
        protected AutoUpdateServiceBase(ILicensingService licensingService, IAnalyticsService analyticsService)
        {
        }

        public Version NewVersion { get; protected set; }
        public string Message { get; protected set; }

        public abstract Task<bool> CheckForUpdatesAsync();
        public abstract void Skip();
        public abstract void RemindMeLater();
        public abstract void Update();
    }
}
