/*
 * Shows an element only when it is bound to a StringDorsaTia that holds content, so empty clips
 * take no layout space; the mapping only runs one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DorsaTia.Logic.Types;

namespace DorsaTia.UI.Common.Converters
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class StringDorsaTiaToVisibilityConverter : IValueConverter
    {
        public StringDorsaTiaToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of any other type, a plain string included, becomes null here and so
            // collapses.
            StringDorsaTia input = (value as StringDorsaTia);

            // Both null and clips that StringDorsaTia.IsNullOrEmpty treats as empty are collapsed;
            // only non-empty clips are shown.
            return input != null && !StringDorsaTia.IsNullOrEmpty(input) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
