using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DorsaTia.UI.Common.CustomControls
{
    public class CanvasStrip : Canvas
    {
        #region Properties

        /// <summary>
        /// Default 0.0; a change (as the page animation makes) arranges the fields anew.
        /// </summary>
        public static readonly DependencyProperty CurrentFieldNumberProperty
            = DependencyProperty.Register(h.dl(-1133964591), typeof(double), typeof(CanvasStrip),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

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

        #region Layout

        protected override Size MeasureOverride(Size constraint)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(constraint);
            }

            return new Size();
        }

        /// <summary>
        /// The fields lie side by side, each as large as the strip and 40 apart; field
        /// CurrentFieldNumber fills the strip.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                InternalChildren[i].Arrange(new Rect((i - CurrentFieldNumber) * (arrangeSize.Width + 40), 0, arrangeSize.Width, arrangeSize.Height));
            }

            return arrangeSize;
        }

        #endregion Layout
    }
}
