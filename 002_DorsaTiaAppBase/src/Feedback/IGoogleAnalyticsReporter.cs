namespace DorsaTia.AppBase.Feedback
{
    /// <summary>
    /// Usage reporting: application events and shown pages.
    /// </summary>
    public interface IGoogleAnalyticsReporter
    {
        void ReportAppEvent(string category, string eventName, string label = null, int value = 0);

        void ReportPage(string page);
    }
}
