/*
 * File store access with the root native path, a disk-space check, and tests telling whether an
 * exception means out of storage, denied access or a sharing violation.
 */
using System;
using MvvmCross.Plugins.File;

namespace DorsaTia.Core.Services
{
    public interface IFileService
    {
        IMvxFileStore FileStore { get; }
        string RootNativePath { get; }
        bool HasSufficientDiskSpace { get; }

        bool IsOutOfStorageException(Exception ex);
        bool IsUnauthorizedAccessException(Exception ex);
        bool IsSharingViolationException(Exception ex);
    }
}
