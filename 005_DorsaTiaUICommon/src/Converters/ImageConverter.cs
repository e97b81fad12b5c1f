/*
 * Turns an ImageDorsaTia into a BitmapImage loaded from the file path it reports, for display in
 * WPF; the conversion only runs one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using DorsaTia.Logic.Types;

namespace DorsaTia.UI.Common.Converters
{
    [ValueConversion(typeof(ImageDorsaTia), typeof(System.Windows.Media.ImageSource))]
    public class ImageConverter : IValueConverter
    {
        public ImageConverter()
        {
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            ImageDorsaTia image = value as ImageDorsaTia;

            // Null or any value that is not an ImageDorsaTia yields no image rather than an error.
            if (image == null)
            {
                return null;
            }

            string fpath = image.GetFilePath();
            var bitmap = new BitmapImage();

            try
            {
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad; // this will disconnect the stream after loading completely.
                // new Uri needs an absolute path or URI; a relative path throws
                // UriFormatException, which the catch below turns into a null result.
                bitmap.UriSource = new Uri(fpath);
                bitmap.EndInit();
            }
            catch (Exception)
            {
                // Any failure while creating or loading the bitmap, such as a missing file or an
                // unreadable format, leaves the binding with null, so the image just shows empty.
                bitmap = null;
            }

            return bitmap;
        }

        /// <summary>
        /// This method is not used.
        /// </summary>
        /// <param name="value"> N/A</param>
        /// <param name="targetType">N/A</param>
        /// <param name="parameter">N/A</param>
        /// <param name="culture">N/A</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
