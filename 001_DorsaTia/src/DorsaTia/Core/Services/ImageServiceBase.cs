/*
 * Base for image services: the constructor resolves the file store, its async variant and the
 * encryption service, fixes the images folder's native path and creates the backup folder. Helpers
 * build file names and paths from a guid and a plain flag, test for and delete an image's files,
 * and turn plain images into encrypted ones. Saving and loading image objects are left to derived
 * classes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using DorsaTia.Logic.Types;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// Images are JPEG files in the Images folder of the file store, named by guid. Encrypted files
    /// are "guid.jpg", plain ones "guid_plain.jpg"; backups go to Images\Backup.
    /// </summary>
    public abstract class ImageServiceBase
    {
        private const string ImagesFolder = "Images";
        private const string BackupFolder = "Images\\Backup";
        private const string PlainSuffix = "_plain";

        protected ImageServiceBase()
        {
            var fileStore = Mvx.Resolve<IMvxFileStore>();
            FileStoreAsync = Mvx.Resolve<IMvxFileStoreAsync>();
            EncryptionService = Mvx.Resolve<IEncryptionService>();
            // A native disk path, unlike the store-relative backup paths.
            LocalImagesFolder = fileStore.NativePath(ImagesFolder);
            // Creating Images\Backup also creates Images itself, which
            // EncryptUnencryptedImagesAsync lists with Directory.GetFiles.
            Directory.CreateDirectory(fileStore.NativePath(BackupFolder));
        }

        protected IEncryptionService EncryptionService { get; private set; }
        protected IMvxFileStoreAsync FileStoreAsync { get; private set; }
        protected string LocalImagesFolder { get; private set; }

        public abstract Task<ImageDorsaTia> SaveImageAsync(object imageObject, string existingGuid = null);
        public abstract Task<object> LoadImageAsync(string guid, bool plain = false);

        protected string AppendImageExtension(string name)
        {
            return name + ".jpg";
        }

        protected string AppendCorelExtension(string name)
        {
            return name + ".corel";
        }

        protected string GetImageFileName(string guid, bool plain)
        {
            // For guid "abc", plain gives "abc_plain.jpg" and otherwise "abc.jpg".
            return AppendImageExtension(plain ? guid + PlainSuffix : guid);
        }

        protected string GetImageFilePath(string guid, bool plain = false)
        {
            return Path.Combine(LocalImagesFolder, GetImageFileName(guid, plain));
        }

        /// <summary>
        /// A path in the file store, for FileStoreAsync.
        /// </summary>
        protected string GetImageBackupFilePath(string guid, bool plain = false)
        {
            return Path.Combine(BackupFolder, GetImageFileName(guid, plain));
        }

        protected string GetCorelFilePath(string guid, bool plain = false)
        {
            // Same naming as the images but with a .corel extension, as in "abc_plain.corel".
            return Path.Combine(LocalImagesFolder, AppendCorelExtension(plain ? guid + PlainSuffix : guid));
        }

        protected bool ImageExists(string guid, bool plain)
        {
            return File.Exists(GetImageFilePath(guid, plain));
        }

        protected Task DeleteImageFileAsync(string guid)
        {
            // Removes the encrypted and plain image and corel files; absent files are skipped and
            // backups are not touched.
            foreach (var path in new[] { GetImageFilePath(guid), GetImageFilePath(guid, true), GetCorelFilePath(guid), GetCorelFilePath(guid, true) })
            {
                if (File.Exists(path)) File.Delete(path);
            }

            // The work is synchronous, so the returned task is already complete.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Encrypts every plain image into its encrypted file and deletes the plain one.
        /// </summary>
        protected Task<List<ImageDorsaTia>> EncryptUnencryptedImagesAsync()
        {
            var images = new List<ImageDorsaTia>();
            // Gives "_plain.jpg", the ending every plain file name carries.
            var plainEnding = AppendImageExtension(PlainSuffix);
            foreach (var plainPath in Directory.GetFiles(LocalImagesFolder, "*" + plainEnding))
            {
                var fileName = Path.GetFileName(plainPath);
                // Strips that ending: "abc_plain.jpg" has 13 characters and the ending 10, leaving
                // "abc".
                var guid = fileName.Substring(0, fileName.Length - plainEnding.Length);
                ImageDorsaTia image;
                // The bitmap is disposed before the delete below, since a Bitmap loaded from a
                // file keeps that file open until disposed.
                using (var bitmap = new Bitmap(plainPath))
                {
                    image = new ImageDorsaTia(guid, bitmap.Width, bitmap.Height);
                }

                // Calls EncryptAes without key or salt and overwrites any existing encrypted file;
                // the plain file is deleted only after this write returns.
                File.WriteAllBytes(GetImageFilePath(guid), EncryptionService.EncryptAes(File.ReadAllBytes(plainPath)));
                File.Delete(plainPath);
                images.Add(image);
            }

            return Task.FromResult(images);
        }
    }
}
