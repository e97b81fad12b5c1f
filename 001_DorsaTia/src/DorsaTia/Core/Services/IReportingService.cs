/*
 * Reports an exception as a bug; by default as a warning, also to analytics, breaking if a
 * debugger is attached.
 */
using System;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface IReportingService
    {
        Task ReportBugAsync(Exception ex, bool warningOnly = true, bool analyticsToo = true, string customMessage = null, bool breakIfAttached = true);
    }
}
