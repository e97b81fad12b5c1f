using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace DorsaTia.Win.Common.Native
{
    public delegate int WindowsHookCallback(int nCode, IntPtr wParam, ref KeyboardHookStructure lParam);

    public delegate void WinEventCallback(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject, int idChild, uint eventThread, uint eventTime);

    public enum WinMessage
    {
        WM_DESTROY = 0x0002,
        WM_DRAWCLIPBOARD = 0x0308,
        WM_CHANGECBCHAIN = 0x030D,
        WM_HOTKEY = 0x0312,
    }

    public enum CmdShow
    {
        ShowNormal = 1,
    }

    /// <summary>
    /// Modifier flags of RegisterHotKey.
    /// </summary>
    [Flags]
    public enum KeyModifiers : uint
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
    }

    /// <summary>
    /// Win32 virtual-key codes; a code is cast to this type.
    /// </summary>
    public enum VirtualKeys
    {
    }

    [Flags]
    public enum DWM_BB
    {
        Enable = 1,
        BlurRegion = 2,
        TransitionMaximized = 4,
    }

    /// <summary>
    /// Field order and sizes must stay as in KBDLLHOOKSTRUCT, because the hook callback reads
    /// lParam through this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyboardHookStructure
    {
        public uint vkCode;
        public uint scanCode;
        public uint flags;
        public uint time;
        public IntPtr dwExtraInfo;
    }

    /// <summary>
    /// With CharSet.Auto the SizeConst values count characters, not bytes, matching the 260- and
    /// 80-character buffers of SHFILEINFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct ShellFileInfo
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Margins
    {
        public int cxLeftWidth;
        public int cxRightWidth;
        public int cyTopHeight;
        public int cyBottomHeight;

        /// <summary>
        /// Casting truncates toward zero, so a Thickness side of 2.7 gives 2 and -0.5 gives 0.
        /// </summary>
        public Margins(Thickness thickness)
        {
            this.cxLeftWidth = (int)thickness.Left;
            this.cxRightWidth = (int)thickness.Right;
            this.cyTopHeight = (int)thickness.Top;
            this.cyBottomHeight = (int)thickness.Bottom;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DwmBlurBehind
    {
        /// <summary>
        /// DWM reads only the members whose DWM_BB flag is set here.
        /// </summary>
        public DWM_BB dwFlags;
        /// <summary>
        /// A bool field marshals as a 4-byte Win32 BOOL, which is what DWM_BLURBEHIND expects.
        /// </summary>
        public bool fEnable;
        public IntPtr hRgnBlur;
        public bool fTransitionOnMaximized;
    }
}
