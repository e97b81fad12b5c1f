/*
 * Gives text a font size only when it is non-empty; otherwise it returns a tiny 0.1 so the text
 * takes almost no room.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DorsaTia.UI.Common.Converters
{
    [ValueConversion(typeof(object), typeof(double))]
    public class StringToFontSizeConverter : IValueConverter
    {
        public StringToFontSizeConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = (value as string);
            // A ConverterParameter written as text in XAML arrives as a string, not a double, so
            // it falls back to 12.
            double fontSize = (parameter is double ? (double)parameter : 12);

            return str != null && !string.IsNullOrEmpty(str) ? fontSize : 0.1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
