/*
 * Supplies platform details to the GoogleAnalytics tracker: a client id from app settings, the
 * primary screen size and the current UI culture name. Viewport, colour depth and encoding are
 * left empty or null.
 */
using System;
using System.Globalization;
using System.Windows;
using DorsaTia.AppBase;
using DorsaTia.AppBase.Patterns;
using Size = System.Windows.Size;

public sealed class PlatformInfoProvider : GoogleAnalytics.IPlatformInfoProvider
{
    private readonly IDorsaTiaSettings _vuSettings;

    public PlatformInfoProvider()
    {
        // Because this resolves in the constructor, IDorsaTiaSettings must already be registered
        // in the IoC container when an instance is created.
        _vuSettings = IocContainer.Instance.Resolve<IDorsaTiaSettings>(typeof(IDorsaTiaSettings).FullName);
    }

    public event EventHandler<object> ViewPortResolutionChanged;
    public event EventHandler<object> ScreenResolutionChanged;

    public string AnonymousClientId
    {
        get { return _vuSettings.AnonymousClientId; }
    }

    public Size? ViewPortResolution
    {
        get { return Size.Empty; }
    }

    public Size? ScreenResolution
    {
        get { return new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight); }
    }

    public string UserLanguage
    {
        get { return CultureInfo.CurrentUICulture.Name; }
    }

    public int? ScreenColorDepthBits
    {
        get { return null; }
    }

    public string DocumentEncoding
    {
        get { return null; }
    }

    public void OnTracking()
    {
    }
}
