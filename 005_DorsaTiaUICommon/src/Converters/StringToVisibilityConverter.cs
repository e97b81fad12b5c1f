/*
 * Shows an element for a non-empty string and collapses it for null, empty or non-string values;
 * the mapping only runs one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DorsaTia.UI.Common.Converters
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class StringToVisibilityConverter : IValueConverter
    {
        public StringToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string input = (value as string);

            // Whitespace counts as content, so " " is Visible.
            return input != null && !string.IsNullOrEmpty(input) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
