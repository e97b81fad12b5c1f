using System;
using DorsaTia.Core.Analytics;

namespace DorsaTia.Core.Services
{
    public interface IPlatformInfoService
    {
        event EventHandler<object> ViewPortResolutionChanged;
        event EventHandler<object> ScreenResolutionChanged;

        string PlatformName { get; }
        bool HasDropboxClientRunning { get; }
        string AnonymousClientId { get; }
        ScreenSize? ViewPortResolution { get; }
        ScreenSize? ScreenResolution { get; }
        string UserLanguage { get; }
        int? ScreenColorDepthBits { get; }
        string DocumentEncoding { get; }

        void OnTracking();
    }
}
