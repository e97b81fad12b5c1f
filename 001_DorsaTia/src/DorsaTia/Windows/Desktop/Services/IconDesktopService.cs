/*
 * Resolves a cached PNG icon for a process, stored under LocalIconsFolder and named by process
 * name, size and colour mode. On a cache miss it pulls the shell icon from the process executable
 * through SHGetFileInfo. It then saves both a coloured and a grayscale copy and returns the path
 * for the requested mode. GetWindowIcon works out the process name and executable path from a
 * window handle, then hands off to GetIcon. GetIcon returns null when the name is empty, when no
 * executable path is given on a miss, or when any step of generation throws.
 */
using System;
using JanZeman.Com.System;
using System.Drawing;
using System.IO;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;
using DorsaTia.Core;

namespace DorsaTia.Windows.Desktop.Services
{
    public class IconDesktopService : IconServiceBase, IIconService
    {
        /// <summary>
        /// These are the shell flags SHGFI_ICON, SHGFI_LARGEICON and SHGFI_SMALLICON, which are
        /// combined below to request an icon handle of a given size.
        /// </summary>
        public const uint ShellFileIcon = 0x100;
        public const uint ShellFileLargeIcon = 0x0;
        public const uint ShellFileSmallIcon = 0x1;

        public string GetWindowIcon(
           IconSize iconSize,
           IconColorMode iconColorMode,
           IntPtr windowHandle)
        {
            string processName,
                processFilename;

            var processId = NativeMethods.GetWindowProcessId32(windowHandle);
            // Lowercasing first means the cached file name does not depend on how the process
            // reports its name's casing.
            processName = NativeMethods.GetWindowProcessName32(windowHandle).ToLowerInvariant().UppercaseFirst();
            // Exceptions thrown here, for example when the process module cannot be read, reach
            // the caller, because only GetIcon catches.
            processFilename = System.Diagnostics.Process.GetProcessById(processId).MainModule.FileName;

            return GetIcon(iconSize, iconColorMode, processName, processFilename);
        }

        public string GetIcon(
            IconSize iconSize,
            IconColorMode iconColorMode,
            string processName = null,
            string processFileName = null)
        {
            if (string.IsNullOrEmpty(processName))
                return null;

            // For example, "Notepad", Small and Colored give "Notepad_IconSmall_Colored.png".
            string iconFile = $"{processName}_Icon{iconSize}_{iconColorMode}.png";
            string iconFilePath = Path.Combine(LocalIconsFolder, iconFile);
            string iconNativeFilePath = FileStore.NativePath(iconFilePath);

            // A cache hit returns at once without calling into the shell.
            if (FileStore.Exists(iconFilePath))
                return iconNativeFilePath;

            // Adding the icons at install time would be better in another assembly
            if (string.IsNullOrEmpty(processFileName))
                return null;

            try
            {
                // Generate the file icon
                var shinfo = new ShellFileInfo();
                // Only IconSize.Small selects the small icon; any other size requests the large
                // one.
                var uIcon = iconSize == IconSize.Small ? ShellFileSmallIcon : ShellFileLargeIcon;
                NativeMethods.SHGetFileInfo(processFileName, 0, ref shinfo,
                    (uint)System.Runtime.InteropServices.Marshal.SizeOf(shinfo), ShellFileIcon | uIcon);

                // The shell icon is copied into a bitmap, then its wrapper and handle are released.
                using Icon shellIcon = Icon.FromHandle(shinfo.hIcon);
                using Bitmap colorIcon = shellIcon.ToBitmap();
                // Icon.FromHandle does not take ownership of the native handle, so it has to be
                // destroyed explicitly.
                NativeMethods.DestroyIcon(shinfo.hIcon);

                // Both colour variants are written whatever mode was requested, so a later request
                // for the other mode is a cache hit.
                string colorIconFile = $"{processName}_Icon{iconSize}_{IconColorMode.Colored}.png";
                string colorIconFilePath = Path.Combine(LocalIconsFolder, colorIconFile);
                string colorIconNativeFilePath = FileStore.NativePath(colorIconFilePath);

                colorIcon.Save(colorIconNativeFilePath);

                // Make it grayscale
                using Bitmap grayscaleColorIcon = MakeGrayscale(colorIcon);

                string grayscaleColorIconFile = $"{processName}_Icon{iconSize}_{IconColorMode.Grayscaled}.png";
                string grayscaleColorIconFilePath = Path.Combine(LocalIconsFolder, grayscaleColorIconFile);
                string grayscaleColorIconNativeFilePath = FileStore.NativePath(grayscaleColorIconFilePath);

                grayscaleColorIcon.Save(grayscaleColorIconNativeFilePath);
                // This is the path computed for the requested mode, which is one of the two files
                // just saved when the mode is Colored or Grayscaled.
                return iconNativeFilePath;
            }
            catch (Exception)
            {
                // Any shell, GDI+ or file failure gives null, the same result as an unknown
                // process.
                return null;
            }
        }

        /// <summary>
        /// Exposes the inherited folder through the interface.
        /// </summary>
        string IIconService.LocalIconsFolder => LocalIconsFolder;
    }
}
