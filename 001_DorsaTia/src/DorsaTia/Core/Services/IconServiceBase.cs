/*
 * Base for icon services: the constructor resolves the file store and makes sure the Icons folder
 * exists under it, and MakeGrayscale draws a gray copy of a bitmap with GDI+. LocalIconsFolder is
 * store-relative and becomes a disk path through NativePath.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// Icons are cached as PNG files in the Icons folder of the file store.
    /// </summary>
    public abstract class IconServiceBase
    {
        protected IconServiceBase()
        {
            FileStore = Mvx.Resolve<IMvxFileStore>();
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(FileStore.NativePath(LocalIconsFolder));
        }

        protected IMvxFileStore FileStore { get; private set; }

        protected string LocalIconsFolder
        {
            get { return "Icons"; }
        }

        protected Bitmap MakeGrayscale(Bitmap original)
        {
            var grayscale = new Bitmap(original.Width, original.Height);
            // GDI+ multiplies each pixel as a row vector, so the new R, G and B all equal 0.3R +
            // 0.59G + 0.11B and alpha is kept; pure red (255, 0, 0) becomes about 76 gray.
            var matrix = new ColorMatrix(new[]
            {
                new[] { .3f, .3f, .3f, 0f, 0f },
                new[] { .59f, .59f, .59f, 0f, 0f },
                new[] { .11f, .11f, .11f, 0f, 0f },
                new[] { 0f, 0f, 0f, 1f, 0f },
                new[] { 0f, 0f, 0f, 0f, 1f }
            });

            using (var graphics = Graphics.FromImage(grayscale))
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                graphics.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
                    0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }

            return grayscale;
        }
    }
}
