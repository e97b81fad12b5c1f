/*
 * Core enumerations: the desktop layout stored in settings, crash reasons, and icon size and
 * colour modes; every member keeps its default value, counting from zero.
 */
namespace DorsaTia.Core
{
    public enum DesktopUi
    {
        Default,
        Mini
    }

    public enum CrashReason
    {
        Unknown,
        MissingPermissions,
        DatabaseProblem,
        OutOfMemoryException,
        DamagedWmi,
        DamagedWindowsInstaller,
        DiskIsFull,
        ClockManipulation
    }

    public enum IconSize
    {
        Small,
        Large
    }

    public enum IconColorMode
    {
        Colored,
        Grayscaled
    }
}
