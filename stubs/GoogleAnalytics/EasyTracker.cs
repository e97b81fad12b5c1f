// Stand-in for the GoogleAnalytics SDK (not served here): hits are written to the trace when Debug is set; nothing is sent.
using System;
using System.Diagnostics;

namespace GoogleAnalytics
{
    public interface IPlatformInfoProvider
    {
    }

    public sealed class EasyTrackerConfig
    {
        public string TrackingId { get; set; }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public bool Debug { get; set; }

        public TimeSpan DispatchPeriod { get; set; }

        public bool ReportUncaughtExceptions { get; set; }

        public TimeSpan? SessionTimeout { get; set; }

        public bool AutoAppLifetimeTracking { get; set; }
    }

    public static class EasyTracker
    {
        private static Tracker tracker;

        /// <summary>
        /// The application object is ignored here, so ReportUncaughtExceptions and
        /// AutoAppLifetimeTracking hook nothing, unlike the SDK, which uses the application for
        /// them.
        /// </summary>
        public static void Init(object application, EasyTrackerConfig config)
        {
            tracker = new Tracker(config);
        }

        public static Tracker GetTracker()
        {
            return tracker ?? (tracker = new Tracker(new EasyTrackerConfig()));
        }
    }

    public sealed class Tracker
    {
        private readonly EasyTrackerConfig config;

        internal Tracker(EasyTrackerConfig config)
        {
            this.config = config;
        }

        public void SendEvent(string category, string action, string label, long value)
        {
            this.Log("event " + category + "/" + action + "/" + label + "/" + value);
        }

        public void SendException(string description, bool isFatal)
        {
            this.Log("exception " + (isFatal ? "fatal " : string.Empty) + description);
        }

        public void SendView(string screenName)
        {
            this.Log("view " + screenName);
        }

        private void Log(string hit)
        {
            if (this.config.Debug)
                Trace.WriteLine("GoogleAnalytics " + this.config.TrackingId + " " + this.config.AppName + " " + this.config.AppVersion + ": " + hit);
        }
    }
}
