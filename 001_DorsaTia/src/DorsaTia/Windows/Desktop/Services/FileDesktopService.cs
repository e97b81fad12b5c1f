/*
 * Supplies the Windows desktop answers for the file service: it reads free disk space through the
 * native GetDiskFreeSpaceEx call and recognises disk-full and sharing-violation exceptions from
 * their HRESULT codes. The protected overrides fill in hooks declared by FileServiceBase. The
 * explicit IFileService members forward to inherited members.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Native;
using MvvmCross.Plugins.File;

namespace DorsaTia.Windows.Desktop.Services
{
    public class FileDesktopService : FileServiceBase, IFileService
    {
        protected override ulong GetDiskFreeSpaceMb(string dirPath)
        {
            ulong freeBytes,
                totalBytesAvailable,
                totalNumberOfFreeBytes;

            // A false return means the native call failed; the parameterless Win32Exception picks
            // up the last Win32 error code.
            if (!NativeMethods.GetDiskFreeSpaceEx(dirPath, out freeBytes, out totalBytesAvailable,
                out totalNumberOfFreeBytes))
            {
                throw new Win32Exception();
            }

            // The first out value is the free space available to the caller; integer division by
            // 1024*1024 truncates, so 1,572,864 bytes gives 1 MB.
            var freeMegabytes = freeBytes / 1048576UL;
            return freeMegabytes;
        }

        protected override bool ExplicitelyIdentifyOutOfStorageException(Exception ex)
        {
            // Explicitely identify the exceptions that signify we're out of storage
            var hr = ex.HResult & 0xFFFF;

            // The mask keeps the low 16-bit Win32 code, so an HRESULT of 0x80070070 becomes 0x70
            // and matches.
            bool isOutOfStorage = hr == 0x27 /* ERROR_HANDLE_DISK_FULL */
                                  || hr == 0x70 /* ERROR_DISK_FULL */;

            return isOutOfStorage;
        }

        protected override bool ExplicitelyIdentifySharingViolationException(Exception ex)
        {
            // Unlike the disk-full check, this compares the whole HRESULT, and unchecked is needed
            // because 0x80070020 exceeds int.MaxValue.
            bool isSharingViolation = unchecked((int)0x80070020).Equals(Marshal.GetHRForException(ex));
            return isSharingViolation;
        }

        IMvxFileStore IFileService.FileStore => FileStore;
        string IFileService.RootNativePath => RootNativePath;
        bool IFileService.HasSufficientDiskSpace => HasSufficientDiskSpace;

        bool IFileService.IsOutOfStorageException(Exception ex)
        {
            return IsOutOfStorageException(ex);
        }

        bool IFileService.IsUnauthorizedAccessException(Exception ex)
        {
            return IsUnauthorizedAccessException(ex);
        }

        bool IFileService.IsSharingViolationException(Exception ex)
        {
            return IsSharingViolationException(ex);
        }
    }
}
