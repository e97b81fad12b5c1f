// Stand-in for the Extended WPF Toolkit (not served here): a text box that shows a grey hint while it is empty and unfocused.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            nameof(Watermark), typeof(object), typeof(WatermarkTextBox), new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).adorner?.InvalidateVisual()));

        private WatermarkAdorner adorner;

        public WatermarkTextBox()
        {
            this.Loaded += (s, e) =>
            {
                var layer = AdornerLayer.GetAdornerLayer(this);
                if (this.adorner == null && layer != null)
                    layer.Add(this.adorner = new WatermarkAdorner(this));
            };
        }

        public object Watermark
        {
            get { return this.GetValue(WatermarkProperty); }
            set { this.SetValue(WatermarkProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            this.adorner?.InvalidateVisual();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            this.adorner?.InvalidateVisual();
        }

        private sealed class WatermarkAdorner : Adorner
        {
            public WatermarkAdorner(WatermarkTextBox box) : base(box)
            {
                this.IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var box = (WatermarkTextBox)this.AdornedElement;
                if (box.Watermark == null || box.Text.Length > 0 || box.IsKeyboardFocusWithin)
                    return;
                // The watermark is drawn as its ToString text, so an element or any other object
                // shows only as text, unlike the toolkit, which presents it as content through
                // WatermarkTemplate.
                var text = new FormattedText(box.Watermark.ToString(), CultureInfo.CurrentUICulture, box.FlowDirection,
                    new Typeface(box.FontFamily, box.FontStyle, box.FontWeight, box.FontStretch), box.FontSize, Brushes.Gray,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                var left = box.BorderThickness.Left + box.Padding.Left + 2;
                text.MaxTextWidth = Math.Max(1, box.ActualWidth - 2 * left);
                text.MaxLineCount = box.TextWrapping == TextWrapping.NoWrap ? 1 : int.MaxValue;
                drawingContext.DrawText(text, new Point(left, box.BorderThickness.Top + box.Padding.Top + 1));
            }
        }
    }
}
