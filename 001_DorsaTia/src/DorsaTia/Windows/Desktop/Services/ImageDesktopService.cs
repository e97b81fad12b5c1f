/*
 * Stores images on the desktop as encrypted JPEG files keyed by a guid string, each optionally
 * paired with an encrypted companion corel data file under the same guid. SaveImageAsync copies
 * the image into a Bitmap, writes it encrypted, fingerprints the written file with MD5 and starts
 * a backup copy without waiting for it. The load methods decrypt on read. The save and load
 * methods catch exceptions, pass them to BugHandler and return null or nothing instead of
 * throwing. Path building, existence checks and deletion come from ImageServiceBase, and the
 * explicit interface members at the end forward IImageService calls to those base members.
 */
using DorsaTia.Core.Services;
using DorsaTia.Logic.Types;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using DorsaTia.Core.Exceptions;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using DorsaTia.Windows.Common.SystemEx.Drawing;
using JanZeman.Com.System.Threading.Tasks;
using MvvmCross.Plugins.File.Wpf;
using Image = System.Drawing.Image;

namespace DorsaTia.Windows.Desktop.Services
{
    public class ImageDesktopService : ImageServiceBase, IImageService
    {
        /// <summary>
        /// Returns null without logging when the object is not an Image or has a zero width or
        /// height.
        /// </summary>
        public override async Task<ImageDorsaTia> SaveImageAsync(
            object imageObject, string existingGuid = null)
        {
            // This method can be long-running

            if (!(imageObject is Image image) || image.Width < 1 || image.Height < 1)
                return null;

            // Any failure after this point becomes a null result. The final BugHandler argument is
            // true only for encryption, external and argument exceptions.
            try
            {
                // Reusing a non-empty existingGuid keeps the image at the same file path, so a
                // re-save replaces the earlier file instead of creating a second one.
                string guid = !string.IsNullOrEmpty(existingGuid) ? existingGuid : 
                    Guid.NewGuid().ToString();

                // Save the image
                string imageFilePath = GetImageFilePath(guid);
                // The copy is a Bitmap owned and disposed here, and the stored width and height
                // are read from it rather than from the caller's image.
                using (var bitmap = new Bitmap(image))
                {
                    ImageDorsaTia dorsaTia = new ImageDorsaTia(guid, bitmap.Width, bitmap.Height);
                    await bitmap.SaveJpgAsync(imageFilePath,
                        EncryptionService.EncryptAes);
                    // The hash is taken only after the save has finished, over the bytes now on
                    // disk as written through EncryptAes, not over the raw pixels.
                    var md5Hash = await CalculateMd5ChecksumAsync(guid);
                    dorsaTia.Md5 = md5Hash;

                    // fire and forget, do not await!!!
                    BackupImageAsync(guid).FireAndForget(BugHandler.Handle);

                    return dorsaTia;
                }
            }
            catch (Exception ex)
            {
                // Return null on exceptions
                BugHandler.Handle(ex, "ImageDesktopService-SaveImageAsync: ", false,
                    (ex is EncryptionException || ex is ExternalException || ex is ArgumentException));
                return null;
            }
        }


        /// <summary>
        /// Returns null for a missing file before any path is logged. Otherwise it returns the
        /// decrypted image object, or null after reporting a failure.
        /// </summary>
        public override async Task<object> LoadImageAsync(string guid, bool plain = false)
        {
            // This method can be long-running

            object result = null;

            if (!ImageExists(guid, plain))
                return null;

            // logHelper grows as steps succeed, so a report shows how far loading got: it includes
            // the path once it is known, and "Loaded" only after decryption returned.
            string logHelper = "ImageDesktopService-LoadImageAsync: ";

            try
            {
                var imageFilePath = GetImageFilePath(guid, plain);

                // Plain files are read without decryption and bypass the progress log, though
                // their exceptions are still caught below.
                if (plain)
                    return await imageFilePath.LoadImageAsync();

                logHelper += $"Path=\"{imageFilePath}\" !Plain ";

                result = await imageFilePath.LoadImageAsync(EncryptionService.DecryptAes);

                logHelper += $"Loaded ";
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, logHelper);
                // well, just report it and return null
            }

            return result;
        }


        /// <summary>
        /// Runs synchronously and catches nothing, so copy errors reach the caller. It returns the
        /// new guid, or null when the source image file is missing. An existing corel file is
        /// cloned too, and existing targets are overwritten.
        /// </summary>
        public Task<string> CloneImageAsync(string guid)
        {
            // This method can be long-running

            var cloneGuid = Guid.NewGuid().ToString();

            string sourceImagePath = GetImageFilePath(guid);

            if (File.Exists(sourceImagePath))
            {
                var cloneImagePath = Path.Combine(LocalImagesFolder,
                    AppendImageExtension(cloneGuid));
                File.Copy(sourceImagePath, cloneImagePath, true);

                string sourceCorelPath = GetCorelFilePath(guid);

                if (File.Exists(sourceCorelPath))
                {
                    var cloneCorelPath = Path.Combine(LocalImagesFolder,
                        AppendCorelExtension(cloneGuid));
                    File.Copy(sourceCorelPath, cloneCorelPath, true);
                }

                return Task.FromResult( cloneGuid);
            }
            return Task.FromResult((string)null);
        }


        /// <summary>
        /// Completes at once. The false result is discarded because the return type is a plain
        /// Task.
        /// </summary>
        public Task DeleteUnusedImageFilesAsync(List<string> usedGuids)
        {
            // not needed for desktop
            return Task.FromResult(false);
        }


        /// <summary>
        /// Copies the stream from its current position into memory, encrypts the whole buffer at
        /// once, then writes it with FileMode.Create, which replaces any existing file for this
        /// guid.
        /// </summary>
        public async Task SaveCorelInfoAsync(Stream corelInfoMemoryStream, string guid)
        {
            if (corelInfoMemoryStream == null)
                return;

            try
            {
                using (var ms = new MemoryStream())
                {
                    string filePath = GetCorelFilePath(guid);
                    await corelInfoMemoryStream.CopyToAsync(ms);

                    var encryptedCorelInfo = EncryptionService.EncryptAes(ms.ToArray());

                    using (var encryptedStream = new MemoryStream(encryptedCorelInfo))
                    using (var fileStream = new FileStream(filePath, FileMode.Create,
                        FileAccess.ReadWrite))
                        await encryptedStream.CopyToAsync(fileStream);
                }
            }
            catch (Exception ex)
            {
                BugHandler.Handle(ex, $"ImageDesktopService-SaveCorelInfoAsync: ", false);
            }
        }


        /// <summary>
        /// Writes the stream bytes unencrypted and without catching exceptions.
        /// </summary>
        public async Task SaveCorelInfoAsyncOld(Stream corelInfoMemoryStream, string guid)
        {
            if (corelInfoMemoryStream == null)
                return;

            string filePath = GetCorelFilePath(guid);
            using (var fileStream = new FileStream(filePath, FileMode.Create)) // overwrite
                await corelInfoMemoryStream.CopyToAsync(fileStream);
        }


        /// <summary>
        /// Decrypts the corel file into a MemoryStream. Returns null when the file is absent or
        /// loading throws.
        /// </summary>
        public async Task<MemoryStream> LoadCorelInfoAsync(string guid)
        {
            try
            {
                var path = GetCorelFilePath(guid);
                if (File.Exists(path))
                    return await path.LoadFileAsync(EncryptionService.DecryptAes);
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex);
            }
            // return null if the corel info does not exist
            return null;
        }


        /// <summary>
        /// Runs synchronously despite returning a Task, and throws if the image file does not
        /// exist. Each of the 16 hash bytes becomes two hex digits, so the result has 32
        /// characters. For example, byte 0xAB yields "ab", which is uppercased to "AB".
        /// </summary>
        Task<string> CalculateMd5ChecksumAsync(string guid)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            using (var fileStream = new FileStream(GetImageFilePath(guid), FileMode.Open))
            {
                var hash = md5.ComputeHash(fileStream);
                var sb = new StringBuilder();
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));

                var result = sb.ToString().ToUpper();
                return Task.FromResult(result);
            }
        }


        /// <summary>
        /// Started from SaveImageAsync without awaiting. The image file is opened for reading while
        /// the saved result may already be in the caller's hands.
        /// </summary>
        async Task BackupImageAsync(string guid)
        {
            // This method can be long-running

            try
            {
                string imagePath = GetImageFilePath(guid);
                string backupPath = GetImageBackupFilePath(guid);

                // The backup is skipped when either path comes back empty or null.
                if (!string.IsNullOrEmpty(imagePath) && !string.IsNullOrEmpty(backupPath))
                {
                    using (var fileStream = new FileStream(imagePath, FileMode.Open))
                        await FileStoreAsync.WriteFileAsync(backupPath, fileStream.CopyToAsync);
                }
            }
            catch (Exception)
            {
                /* WOULD NOT BE MEANINGFUL to report the backup exceptions
                 * unless backing up gets implemented server-side. */
            }
        }


        /// <summary>
        /// These explicit IImageService members only forward to the base class implementations of
        /// the same names.
        /// </summary>
        string IImageService.LocalImagesFolder => LocalImagesFolder;

        string IImageService.GetImageFileName(string guid, bool plain) =>
            GetImageFileName(guid, plain);

        string IImageService.GetImageFilePath(string guid, bool plain) =>
            GetImageFilePath(guid, plain);

        string IImageService.GetImageBackupFilePath(string guid, bool plain) =>
            GetImageBackupFilePath(guid, plain);

        bool IImageService.ImageExists(string guid, bool plain) =>
            ImageExists(guid, plain);

        Task IImageService.DeleteImageFileAsync(string guid) =>
            DeleteImageFileAsync(guid);

        Task<List<ImageDorsaTia>> IImageService.EncryptUnencryptedImagesAsync() =>
            EncryptUnencryptedImagesAsync();

        string IImageService.GetCorelFilePath(string guid, bool plain) =>
            GetCorelFilePath(guid, plain);
    }
}
