/*
 * Converts images to and from JPEG files. Saving encodes the bitmap at quality 91 into memory,
 * optionally transforms the bytes, and writes them to the file. Loading reads the whole file into
 * memory, optionally applies the reverse transform, and returns the bytes as a fresh stream that
 * Image.FromStream reads. The transform always receives the complete byte array, so the save and
 * load functions must be inverses.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DorsaTia.Windows.Common.SystemEx.Drawing
{
    /// <summary>
    /// Image files as JPEG bytes, optionally passed through an encrypt/decrypt function with the
    /// shape of IEncryptionService.EncryptAes/DecryptAes (key and salt are given as null).
    /// </summary>
    public static class DrawingExtensions
    {
        /// <summary>
        /// Typed as long to match the EncoderParameter overload used for Quality. JPEG quality runs
        /// from 0 to 100.
        /// </summary>
        private const long JpegQuality = 91L;

        public static async Task SaveJpgAsync(this Bitmap bitmap, string filePath, Func<byte[], string, string, byte[]> encrypt)
        {
            byte[] bytes;
            using (var stream = new MemoryStream())
            {
                // First throws if no JPEG encoder is installed.
                var encoder = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, JpegQuality);
                bitmap.Save(stream, encoder, parameters);
                bytes = stream.ToArray();
            }

            if (encrypt != null)
                bytes = encrypt(bytes, null, null);

            // FileMode.Create truncates an existing file, so no older bytes remain.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                await fileStream.WriteAsync(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The image keeps its stream open for its lifetime, as System.Drawing requires.
        /// </summary>
        public static async Task<object> LoadImageAsync(this string filePath, Func<byte[], string, string, byte[]> decrypt = null)
        {
            var stream = await filePath.LoadFileAsync(decrypt);
            return Image.FromStream(stream);
        }

        public static async Task<MemoryStream> LoadFileAsync(this string filePath, Func<byte[], string, string, byte[]> decrypt)
        {
            byte[] bytes;
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var buffer = new MemoryStream())
            {
                // The whole file is buffered because decrypt takes the complete array.
                await fileStream.CopyToAsync(buffer);
                bytes = buffer.ToArray();
            }

            if (decrypt != null)
                bytes = decrypt(bytes, null, null);

            // The new stream starts at position 0, so readers see the data from its beginning.
            return new MemoryStream(bytes);
        }
    }
}
