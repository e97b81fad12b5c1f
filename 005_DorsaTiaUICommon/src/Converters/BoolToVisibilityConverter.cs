/*
 * Maps a bool to Visibility for WPF bindings and back, with an optional parameter that inverts the
 * mapping; any other value or target type throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DorsaTia.UI.Common.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && targetType == typeof(Visibility))
            {
                // A parameter of "False" in any case (bool.FalseString) inverts the result: true
                // collapses and false shows; a non-string parameter counts as no parameter.
                if (bool.FalseString.Equals(parameter as string, StringComparison.OrdinalIgnoreCase))
                {
                    return ((bool)value)
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                }
                // By default true gives Visible and false gives Collapsed, never Hidden, so a
                // hidden element gives up its layout space.
                return ((bool)value)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            else
            {
                throw new NotSupportedException(h.dl(-1133964610));
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value is Visibility && targetType == typeof(bool))
            {
                // The result is inverted when the parameter matches the string compared here,
                // ignoring case; then Collapsed reads back as true and any other Visibility,
                // Hidden included, as false.
                if (h.dl(-1133964579).Equals(parameter as string, StringComparison.OrdinalIgnoreCase))
                {
                    return (Visibility)value == Visibility.Collapsed;
                }
                // Only Visible maps to true, so Hidden reads back as false.
                return (Visibility)value == Visibility.Visible;
            }
            else
            {
                throw new NotSupportedException(h.dl(-1133964610));
            }
        }
    }
}
