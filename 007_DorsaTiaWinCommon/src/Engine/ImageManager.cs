/*
 * Stores images as JPEG files in the desktop temp folder under a fresh GUID name, and returns
 * metadata with the size and an MD5 string. Loading, cloning and deleting all turn a GUID into a
 * path through GetImageFilePath, so the folder and extension rules live in one place. Cleanup
 * compares the GUIDs found in the folder with those still in use and deletes the rest.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Types;
using DorsaTia.Product;

namespace DorsaTia.Win.Common.Engine
{
    public partial class ImageManager : IImageManager
    {
        readonly FileManager fileManager;

        public ImageManager()
        {
            this.fileManager = new FileManager();
        }

        public async Task<ImageDorsaTia> SaveImageAsync(object imageObject)
        {
            // A null argument, or any object that is not an Image, yields null rather than an
            // exception.
            var image = imageObject as Image;
            if (image == null)
            {
                return null;
            }

            var guid = System.Guid.NewGuid().ToString();
            var imageFilePath = this.GetImageFilePath(guid);

            var imageDorsaTia = new ImageDorsaTia(guid, image.Width, image.Height);

            ImageCodecInfo jgpEncoder = GetEncoder("image/jpeg");

            EncoderParameters myEncoderParameters = new EncoderParameters(1);
            System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
            // Sets quality 91 on the JPEG 0–100 quality scale.
            EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 91L);
            myEncoderParameters.Param[0] = myEncoderParameter;

            image.Save(imageFilePath, jgpEncoder, myEncoderParameters);
            // The caller's image is disposed here, so it must not be used after this call returns.
            image.Dispose();

            // The hash is read back from the saved file, so it reflects the encoded JPEG rather
            // than the source bitmap.
            imageDorsaTia.Md5 = await this.GetMD5HashFromFileAsync(guid);

            // This runs on the thread pool and is not awaited, so the metadata is returned before
            // the copy completes.
            Task.Run(() =>
            {
                CopyFileToLocal(ImageManager.GetImageFileName(guid));
            });

            return imageDorsaTia;
        }

        public Task<object> LoadImageAsync(string guid)
        {
            var imageFile = this.GetImageFilePath(guid);

            if (!File.Exists(imageFile))
            {
                // A missing file yields a plain object instead of null, so callers must check the
                // result's type.
                return Task.FromResult(new object());
            }

            var image = Image.FromFile(imageFile);

            return Task.FromResult(( object )image);
        }

        Task<string> GetMD5HashFromFileAsync(string guid)
        {
            string fileName = this.GetImageFilePath(guid);

            using (FileStream file = new FileStream(fileName, FileMode.Open))
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                var retVal = md5.ComputeHash(file);

                StringBuilder sb = new StringBuilder();

                // Each byte's invariant-culture text is appended with no separator.
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                return Task.FromResult(sb.ToString().ToUpper());
            }
        }


        public Task<string> CloneImageAsync(string guid)
        {
            string newGuid = System.Guid.NewGuid().ToString();

            string originalFileName = this.GetImageFilePath(guid);

            // The copy keeps the original's extension but gets a new GUID name in the same folder,
            // and any existing target is overwritten.
            string fileName = this.fileManager.DesktopTempFolder + "\\" + GetImageFileName(newGuid);

            File.Copy(originalFileName, fileName, true);

            return Task.FromResult(newGuid);
        }

        public string GetImageFilePath(string guid)
        {
            return this.fileManager.DesktopTempFolder + "\\" + GetImageFileName(guid);
        }

        public Task DeleteImageFileAsync(string guid)
        {
            var imageFile = this.GetImageFilePath(guid);

            File.Delete(imageFile);

            return Task.FromResult(true);
        }

        public async Task DeleteUnusedImageFilesAsync(List<string> usedGuids)
        {
            var imagesInFolderGuids = await fileManager.GetImagesGuidsAsync();

            // With no images on disk nothing is deleted; otherwise every in-use GUID is removed
            // from the list and all the remaining ones are passed on for deletion.
            if (imagesInFolderGuids.Count > 0)
            {
                foreach (var usedGuid in usedGuids)
                {
                    imagesInFolderGuids.Remove(usedGuid);
                }

                await this.fileManager.DeleteUnusedImageFilesAsync(imagesInFolderGuids);
            }
        }

        private static string GetImageFileName(string guid)
        {
            return guid + ProductInfo.ImageExtension;
        }

        private static ImageCodecInfo GetEncoder(string mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            for (int ix = 0; ix < encoders.Length; ix++)
            {
                if (encoders[ix].MimeType == mimeType)
                {
                    return encoders[ix];
                }
            }

            // Returns null when no installed encoder has this MIME type.
            return null;
        }
    }
}
