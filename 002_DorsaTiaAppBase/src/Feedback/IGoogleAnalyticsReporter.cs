namespace DorsaTia.AppBase.Feedback
{
    /// <summary>
    /// Usage reporting: application events, errors and shown pages.
    /// </summary>
    public interface IGoogleAnalyticsReporter
    {
        void Init(IDorsaTiaApplication application, string trackingId, string appName, string appVersion);

        void ReportAppEvent(string category, string eventName, string label = null, int value = 0);

        void ReportError(string text);

        void ReportPage(string page);
    }
}
