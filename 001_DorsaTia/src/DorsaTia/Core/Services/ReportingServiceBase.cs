/*
 * Reports a caught exception as a bug. ReportBugAsync can send a one-line text to the analytics
 * service and can break into an attached debugger. It does no asynchronous work and returns a task
 * that has already completed.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public abstract class ReportingServiceBase
    {
        private readonly IAnalyticsService analyticsService;

        protected ReportingServiceBase(IAnalyticsService analyticsService)
        {
            this.analyticsService = analyticsService;
        }

        public virtual Task ReportBugAsync(Exception ex, bool warningOnly = true, bool analyticsToo = true, string customMessage = null, bool breakIfAttached = true)
        {
            if (analyticsToo)
            {
                // Example: "Warning: IOException: Disk full"; a non-empty customMessage and a
                // space go in front of it.
                var text = (warningOnly ? "Warning: " : "Error: ") + ex.GetType().Name + ": " + ex.Message;
                analyticsService.ReportError(string.IsNullOrEmpty(customMessage) ? text : customMessage + " " + text);
            }

            if (breakIfAttached && Debugger.IsAttached) Debugger.Break();

            return Task.FromResult(true);
        }
    }
}
