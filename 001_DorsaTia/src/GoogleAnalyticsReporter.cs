/*
 * Wraps the GoogleAnalytics EasyTracker for reporting. Init registers the platform info provider
 * in the IoC container and starts the tracker. After that, the three Report methods each fetch the
 * shared tracker and send an event, an exception or a page view. Init must run before any Report
 * call, because those calls rely on EasyTracker having been initialised.
 */
using System;
using DorsaTia.AppBase;
using DorsaTia.AppBase.Feedback;
using DorsaTia.AppBase.Patterns;
using GoogleAnalytics;

public sealed class GoogleAnalyticsReporter : IGoogleAnalyticsReporter
{
    public void Init(IDorsaTiaApplication application, string trackingId, string appName, string appVersion)
    {
        IocContainer.Instance.Register<GoogleAnalytics.IPlatformInfoProvider, PlatformInfoProvider>(typeof(GoogleAnalytics.IPlatformInfoProvider).FullName).AsSingleton();

        var config = new EasyTrackerConfig
            {
                TrackingId = trackingId,
                AppName = appName,
                AppVersion = appVersion,
                Debug = true,
                DispatchPeriod = new TimeSpan(0L),
                ReportUncaughtExceptions = true,
                SessionTimeout = null,
                AutoAppLifetimeTracking = true
            };
        EasyTracker.Init(application, config);
    }

    public void ReportAppEvent(string category, string eventName, string label, int value)
    {
        EasyTracker.GetTracker().SendEvent(category, eventName, label, value);
    }

    public void ReportError(string text)
    {
        // The true flag marks each reported error as fatal.
        EasyTracker.GetTracker().SendException(text, true);
    }

    public void ReportPage(string page)
    {
        EasyTracker.GetTracker().SendView(page);
    }
}
