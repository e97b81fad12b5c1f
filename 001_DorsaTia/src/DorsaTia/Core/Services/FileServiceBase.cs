/*
 * Base for platform file services: it resolves the MvvmCross file store lazily, takes the root
 * native path from it, and judges free disk space by asking a derived class for the free megabytes
 * at that root. Null checks and the UnauthorizedAccessException type test live here, while
 * spotting out-of-storage and sharing-violation exceptions is left to derived classes.
 */
using System;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;

namespace DorsaTia.Core.Services
{
    public abstract class FileServiceBase
    {
        private const ulong SufficientDiskSpaceMb = 50;
        private IMvxFileStore fileStore;

        protected IMvxFileStore FileStore
        {
            // Resolved on first read, then reused from the field.
            get { return fileStore ?? (fileStore = Mvx.Resolve<IMvxFileStore>()); }
        }

        protected string RootNativePath
        {
            get { return FileStore.NativePath(string.Empty); }
        }

        /// <summary>
        /// At least 50 MB must be free on the store's drive.
        /// </summary>
        protected bool HasSufficientDiskSpace
        {
            get { return GetDiskFreeSpaceMb(RootNativePath) >= SufficientDiskSpaceMb; }
        }

        protected abstract ulong GetDiskFreeSpaceMb(string dirPath);
        protected abstract bool ExplicitelyIdentifyOutOfStorageException(Exception ex);
        protected abstract bool ExplicitelyIdentifySharingViolationException(Exception ex);

        protected bool IsOutOfStorageException(Exception ex)
        {
            return ex != null && ExplicitelyIdentifyOutOfStorageException(ex);
        }

        protected bool IsUnauthorizedAccessException(Exception ex)
        {
            // Also true for subclasses of that type, and false for null.
            return ex is UnauthorizedAccessException;
        }

        protected bool IsSharingViolationException(Exception ex)
        {
            return ex != null && ExplicitelyIdentifySharingViolationException(ex);
        }
    }
}
