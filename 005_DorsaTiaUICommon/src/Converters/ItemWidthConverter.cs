/*
 * Narrows a bound width by 2 device-independent units; for example, an ActualWidth of 300 becomes
 * 298.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DorsaTia.UI.Common.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    public class ItemWidthConverter : IValueConverter
    {
        public ItemWidthConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double passes; any other type, a boxed int included, becomes null, and
            // null goes back to the binding.
            double? result = (value as double?);

            // Negative values pass through unchanged.
            if (!(result.HasValue && result >= 0))
            {
                return result;
            }
            else
            {
                return result - 2;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
