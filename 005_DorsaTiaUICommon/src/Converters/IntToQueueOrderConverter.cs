using System;
using System.Globalization;
using System.Windows.Data;

namespace DorsaTia.UI.Common.Converters
{
    /// <summary>
    /// Value converter for order number in marked list
    /// </summary>
    /// <remarks>
    /// Converter for integer value input type to text output type.
    /// Used for DorsaTia.Logic.Types.StringDorsaTia to hide CopyCount with integer -1 value
    /// </remarks>
    [ValueConversion(typeof(int), typeof(string))]
    public class IntToQueueOrderConverter : IValueConverter
    {
        public IntToQueueOrderConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-int values become null here and are treated like negatives.
            int? result = (value as int?);

            // Negative values, like -1, and non-int input show as empty text; 0 and up show as
            // digits, e.g. 3 becomes "3".
            if (!(result.HasValue && result >= 0))
            {
                return string.Empty;
            }
            else
            {
                return result.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
