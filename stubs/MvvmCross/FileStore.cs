// Stand-in for the MvvmCross File plugin (not served here): a file store over a folder on disk.
using System;
using System.IO;
using System.Threading.Tasks;
using DiskFile = System.IO.File;

namespace MvvmCross.Plugins.File
{
    public interface IMvxFileStore
    {
        bool Exists(string path);

        string NativePath(string path);

        bool TryCopy(string from, string to, bool overwrite);

        void DeleteFile(string path);
    }

    public interface IMvxFileStoreAsync
    {
        Task WriteFileAsync(string path, Func<Stream, Task> writeMethod);
    }

    /// <summary>Relative paths are taken under the root folder; absolute paths are used as they are.</summary>
    public abstract class MvxFileStoreBase : IMvxFileStore, IMvxFileStoreAsync
    {
        private readonly string rootFolder;

        protected MvxFileStoreBase(string rootFolder)
        {
            this.rootFolder = rootFolder;
        }

        public virtual string NativePath(string path)
        {
            return Path.Combine(this.rootFolder, path);
        }

        public void EnsureFolderExists(string folderPath)
        {
            Directory.CreateDirectory(this.NativePath(folderPath));
        }

        public virtual bool Exists(string path)
        {
            return DiskFile.Exists(this.NativePath(path));
        }

        /// <summary>
        /// Only IOException and UnauthorizedAccessException turn into false here, and any other
        /// failure of the copy, such as a bad path argument, propagates; MvvmCross's store catches
        /// every exception here and returns false.
        /// </summary>
        public virtual bool TryCopy(string from, string to, bool overwrite)
        {
            try
            {
                DiskFile.Copy(this.NativePath(from), this.NativePath(to), overwrite);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public virtual void DeleteFile(string path)
        {
            DiskFile.Delete(this.NativePath(path));
        }

        public virtual async Task WriteFileAsync(string path, Func<Stream, Task> writeMethod)
        {
            var nativePath = this.NativePath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(nativePath)));
            using (var stream = new FileStream(nativePath, FileMode.Create, FileAccess.Write))
                await writeMethod(stream);
        }
    }
}

namespace MvvmCross.Plugins.File.Wpf
{
    public class MvxWpfFileStore : MvxFileStoreBase
    {
        public MvxWpfFileStore(string rootFolder) : base(rootFolder)
        {
        }
    }
}
