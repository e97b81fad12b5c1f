/*
 * Initializes analytics with an app, tracking id, name and version, and reports app events and
 * error texts.
 */
using DorsaTia.Core.Analytics;

namespace DorsaTia.Core.Services
{
    public interface IAnalyticsService
    {
        void Init(IAnalyzableApp app, string trackingId, string appName, string appVersion);
        void ReportAppEvent(string category, string action);
        void ReportError(string text);
    }
}
