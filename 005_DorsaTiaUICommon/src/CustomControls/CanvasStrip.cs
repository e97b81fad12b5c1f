using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DorsaTia.UI.Common.CustomControls
{
    public class CanvasStrip : Canvas
    {
        #region Properties

        /// <summary>
        /// Registered with no metadata, so the default is 0.0, and changes trigger no layout or
        /// render update.
        /// </summary>
        public static readonly DependencyProperty CurrentFieldNumberProperty
            = DependencyProperty.Register(h.dl(-1133964591), typeof(double), typeof(CanvasStrip));

        /// <summary>
        /// A double, so fractional field numbers are allowed and are not rounded.
        /// </summary>
        [Description("Number of the current field.")]
        [Category("Common Properties")]
        public double CurrentFieldNumber
        {
            get
            {
                return (double)GetValue(CurrentFieldNumberProperty);
            }
            set
            {
                SetValue(CurrentFieldNumberProperty, value);
            }
        }

        #endregion Properties
    }
}
