/*
 * Declares the Win32 GetNativeSystemInfo import and a managed mirror of the SYSTEM_INFO structure
 * it fills.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class SystemInfoNativeMethods
{
    [DllImport("kernel32.dll", EntryPoint = "GetNativeSystemInfo")]
    static extern void GetNativeSystemInfo(ref SystemInfo lpSystemInfo);


    /// <summary>
    /// Sequential layout keeps the fields in native order, so reordering or retyping any field
    /// would misalign the data the call writes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SystemInfo
    {
        internal ushort ProcessorArchitecture;
        internal ushort Reserved;
        internal uint PageSize;
        internal IntPtr MinimumApplicationAddress;
        internal IntPtr MaximumApplicationAddress;
        internal UIntPtr ActiveProcessorMask;
        internal uint ProcessorCount;
        internal uint ProcessorType;
        internal uint AllocationGranularity;
        internal ushort ProcessorLevel;
        internal ushort ProcessorRevision;
    }
}
