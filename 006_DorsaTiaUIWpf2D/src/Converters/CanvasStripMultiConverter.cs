/*
 * Multi-binding converter that turns a scale factor (values[0]) and a scroll position (values[1])
 * into a negative offset. The offset is -scale × (scroll + DorsaTia2DView.GapBetweenPages). If any
 * bound value is null or DependencyProperty.UnsetValue, it yields 0.0. Converting back is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DorsaTia.UI.Wpf2D.Converters
{
    [ValueConversion(typeof(Double), typeof(Double))]
    public class CanvasStripMultiConverter : IMultiValueConverter
    {
        #region Methods

        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (!CheckForValidValues(values))
            {
                return 0.0;
            }

            var scaleFactor = (Double) values[0];
            var scrollPosition = (Double) values[1];

            // Example: with scale 2.0 and scroll 100.0, the result is -2.0 × (100.0 +
            // GapBetweenPages). A larger scroll moves the offset further negative, in proportion
            // to the scale.
            return -scaleFactor * (scrollPosition + DorsaTia2DView.GapBetweenPages);
        }

        private static Boolean CheckForValidValues(IEnumerable<Object> values)
        {
            return values.All(v => v != null && !v.Equals(DependencyProperty.UnsetValue));
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
