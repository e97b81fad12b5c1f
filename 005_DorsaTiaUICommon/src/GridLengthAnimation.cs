/*
 * Interpolates a GridLength linearly between two dependency-property endpoints, so the WPF
 * animation system can drive row heights and column widths. The clock's progress goes into
 * GetCurrentValue, which mixes only the numeric values and takes the unit from To;
 * defaultOriginValue is not used.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DorsaTia.UI.Common
{
    /// <summary>
    /// Animates a GridLength (row height, column width) from From to To, in To's unit.
    /// </summary>
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // A null progress, as when the clock is not running, counts as the start and gives
            // From's value.
            double progress = animationClock.CurrentProgress ?? 0.0;
            // From 0 and To 200 pixels at progress 0.25 give 0 + 200 × 0.25 = 50 pixels; From's
            // own unit type is ignored.
            return new GridLength(From.Value + ((To.Value - From.Value) * progress), To.GridUnitType);
        }
    }
}
