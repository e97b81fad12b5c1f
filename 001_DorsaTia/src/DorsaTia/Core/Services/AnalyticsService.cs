/*
 * Thin adapter over one GoogleAnalyticsReporter created with the service: Init passes the app and
 * tracking details through, events go out with a null third argument and a zero value, and error
 * text is forwarded unchanged.
 */
using DorsaTia.Core.Analytics;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// Sends app events and errors through GoogleAnalyticsReporter.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Created once per service instance, and App registers services as lazy singletons.
        /// </summary>
        private readonly GoogleAnalyticsReporter reporter = new GoogleAnalyticsReporter();

        public void Init(IAnalyzableApp app, string trackingId, string appName, string appVersion)
        {
            reporter.Init(app, trackingId, appName, appVersion);
        }

        public void ReportAppEvent(string category, string action)
        {
            reporter.ReportAppEvent(category, action, null, 0);
        }

        public void ReportError(string text)
        {
            reporter.ReportError(text);
        }
    }
}
