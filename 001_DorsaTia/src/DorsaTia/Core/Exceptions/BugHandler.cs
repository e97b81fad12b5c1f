using System;
using System.Diagnostics;
using System.Threading.Tasks;
using DorsaTia.Core.Services;
using MvvmCross.Platform;

namespace DorsaTia.Core.Exceptions
{
    /// <summary>
    /// Reports exceptions to the trace log, to the registered IReportingService (BugSense) and to
    /// analytics. It never throws, since it is called from catch blocks.
    /// </summary>
    public static class BugHandler
    {
        public static void Report(Exception ex)
        {
            Report(ex, null);
        }

        public static void Report(Exception ex, string logMessage, bool writeToFile = true, bool sendToBugsense = true, bool breakIfAttached = true)
        {
            Send(ex, logMessage, writeToFile, sendToBugsense, breakIfAttached, false);
        }

        /// <summary>
        /// writeToFile has no default, so Report(ex, logMessage: text) binds to the overload above.
        /// </summary>
        public static void Report(Exception ex, bool writeToFile, bool sendToBugsense = true, string logMessage = null, bool breakIfAttached = true)
        {
            Send(ex, logMessage, writeToFile, sendToBugsense, breakIfAttached, false);
        }

        /// <summary>
        /// For exceptions the caller has handled: reported as warnings, without breaking.
        /// </summary>
        public static void Handle(Exception ex)
        {
            Handle(ex, null, true);
        }

        public static void Handle(Exception ex, string logMessage, bool writeToFile, bool warningOnly = true)
        {
            Send(ex, logMessage, writeToFile, true, false, warningOnly);
        }

        public static void ReportToAnalytics(Exception ex, string category = null, bool writeToFile = false)
        {
            if (ex == null) return;

            try
            {
                if (writeToFile) WriteToLog(ex, category);

                IAnalyticsService analyticsService;
                if (Mvx.TryResolve(out analyticsService))
                    analyticsService.ReportError(Describe(ex, category));
            }
            catch (Exception reportException)
            {
                WriteToLog(reportException, "ReportToAnalytics failed");
            }
        }

        private static void Send(Exception ex, string logMessage, bool writeToFile, bool sendToBugsense, bool breakIfAttached, bool warningOnly)
        {
            if (ex == null) return;

            try
            {
                if (writeToFile) WriteToLog(ex, logMessage);

                IReportingService reportingService;
                if (sendToBugsense && Mvx.TryResolve(out reportingService))
                {
                    // A failed report is logged here, so it never comes back as an unobserved task
                    // exception.
                    reportingService.ReportBugAsync(ex, warningOnly, true, logMessage, breakIfAttached)
                        .ContinueWith(t => WriteToLog(t.Exception, "ReportBugAsync failed"), TaskContinuationOptions.OnlyOnFaulted);
                }
                else if (breakIfAttached && Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
            catch (Exception reportException)
            {
                WriteToLog(reportException, "BugHandler failed");
            }
        }

        private static void WriteToLog(Exception ex, string logMessage)
        {
            Trace.TraceError(Describe(ex, logMessage) + Environment.NewLine + ex);
        }

        private static string Describe(Exception ex, string logMessage)
        {
            var description = ex.GetType().Name + ": " + ex.Message;
            return string.IsNullOrEmpty(logMessage) ? description : logMessage + " " + description;
        }
    }
}
