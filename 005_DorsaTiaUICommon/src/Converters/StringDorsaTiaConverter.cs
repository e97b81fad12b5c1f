using System;
using System.Globalization;
using System.Windows.Data;
using DorsaTia.Logic.Types;

namespace DorsaTia.UI.Common.Converters
{
    [ValueConversion(typeof(StringDorsaTia), typeof(string))]
    public class StringDorsaTiaConverter : IValueConverter
    {
        public StringDorsaTiaConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StringDorsaTia item = (value as StringDorsaTia);

            // Null or non-StringDorsaTia values show as empty text, not as a type name.
            if (item == null)
            {
                return string.Empty;
            }
            else
            {
                // The displayed text is whatever StringDorsaTia.ToString returns.
                return item.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
