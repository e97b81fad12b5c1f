/*
 * Static shortcut that hands a URL to a new BrowsingDesktopService to open.
 */
using DorsaTia.Windows.Desktop.Services;

public static class BrowserHelper
{
    public static void TryToOpenUrl(string url)
    {
        new BrowsingDesktopService().TryToOpenUrl(url);
    }
}
