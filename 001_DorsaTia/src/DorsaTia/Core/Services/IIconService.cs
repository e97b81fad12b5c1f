using System;

namespace DorsaTia.Core.Services
{
    public interface IIconService
    {
        string LocalIconsFolder { get; }

        string GetWindowIcon(IconSize iconSize, IconColorMode iconColorMode, IntPtr windowHandle);
        string GetIcon(IconSize iconSize, IconColorMode iconColorMode, string processName = null, string processFileName = null);
    }
}
