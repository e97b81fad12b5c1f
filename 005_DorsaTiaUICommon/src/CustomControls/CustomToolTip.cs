/*
 * Extends the WPF tooltip with extra text slots: a caption, a body text with its alignment, and
 * seven numbered pairs of a shortcut and its description. Each value is a dependency property, so
 * it can be set from XAML, styles or data bindings. The class only stores these values and never
 * reads them itself, so showing them is left to whatever template or style is applied to the
 * control. There is no shared state beyond the property values, and the properties can be set in
 * any order.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorsaTia.UI.Common.CustomControls
{
    /// <summary>
    /// Inherits all tooltip behaviour, including Content, placement and open/close handling. The
    /// properties below are separate from Content, so setting them does not change what the default
    /// tooltip template shows.
    /// </summary>
    public class CustomToolTip : ToolTip
    {
        /// <summary>
        /// Adds no setup of its own; the base ToolTip constructor does all initialization.
        /// </summary>
        public CustomToolTip()
        {

        }

        /// <summary>
        /// The registered name "Caption" must match the wrapper property's name, because XAML and
        /// bindings look the property up by that string. The default is null, so an unset caption
        /// reads as null rather than an empty string.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
        DependencyProperty.Register("Caption", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Caption
        {
            // The wrappers must only call GetValue and SetValue, because the XAML loader and
            // bindings go straight to the dependency property and skip any other logic placed
            // here.
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }


        /// <summary>
        /// Holds the main body text. Like Caption, it defaults to null.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        
        /// <summary>
        /// TextAlignment is a value type, so its default can't be null. An unset tooltip reports
        /// Left.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
        DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(CustomToolTip), new PropertyMetadata(TextAlignment.Left));

        public TextAlignment TextAlignment
        {
            // GetValue returns object, so the cast unboxes the stored enum. The cast can't fail,
            // because the registration fixes the property's type to TextAlignment.
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Begins the numbered shortcut slots, 01 through 07. Each slot pairs a shortcut string
        /// with a description string, and every one defaults to null.
        /// </summary>
        public static readonly DependencyProperty Shortcut01Property =
        DependencyProperty.Register("Shortcut01", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut01
        {
            get { return (string)GetValue(Shortcut01Property); }
            set { SetValue(Shortcut01Property, value); }
        }

        /// <summary>
        /// Nothing links a description to its shortcut. Either one can be set without the other,
        /// and the code checks neither.
        /// </summary>
        public static readonly DependencyProperty Shortcut01DescriptionProperty =
        DependencyProperty.Register("Shortcut01Description", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut01Description
        {
            get { return (string)GetValue(Shortcut01DescriptionProperty); }
            set { SetValue(Shortcut01DescriptionProperty, value); }
        }

        /// <summary>
        /// The second slot follows the same pattern as the first. A new slot needs its own
        /// registration, with a unique name, plus a matching wrapper property.
        /// </summary>
        public static readonly DependencyProperty Shortcut02Property =
        DependencyProperty.Register("Shortcut02", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));
        
        public string Shortcut02
        {
            get { return (string)GetValue(Shortcut02Property); }
            set { SetValue(Shortcut02Property, value); }
        }

        public static readonly DependencyProperty Shortcut02DescriptionProperty =
        DependencyProperty.Register("Shortcut02Description", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));
        
        public string Shortcut02Description
        {
            get { return (string)GetValue(Shortcut02DescriptionProperty); }
            set { SetValue(Shortcut02DescriptionProperty, value); }
        }

        public static readonly DependencyProperty Shortcut03Property =
        DependencyProperty.Register("Shortcut03", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));
        
        public string Shortcut03
        {
            get { return (string)GetValue(Shortcut03Property); }
            set { SetValue(Shortcut03Property, value); }
        }

        /// <summary>
        /// The registered string must stay in step with the wrapper's name. Registering a second
        /// property with the same name on this owner type throws when the class is first used.
        /// </summary>
        public static readonly DependencyProperty Shortcut03DescriptionProperty =
        DependencyProperty.Register("Shortcut03Description", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));
        
        public string Shortcut03Description
        {
            get { return (string)GetValue(Shortcut03DescriptionProperty); }
            set { SetValue(Shortcut03DescriptionProperty, value); }
        }

        public static readonly DependencyProperty Shortcut04Property =
        DependencyProperty.Register("Shortcut04", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));
        
        public string Shortcut04
        {
            get { return (string)GetValue(Shortcut04Property); }
            set { SetValue(Shortcut04Property, value); }
        }

        public static readonly DependencyProperty Shortcut04DescriptionProperty =
        DependencyProperty.Register("Shortcut04Description", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut04Description
        {
            get { return (string)GetValue(Shortcut04DescriptionProperty); }
            set { SetValue(Shortcut04DescriptionProperty, value); }
        }

        public static readonly DependencyProperty Shortcut05Property =
        DependencyProperty.Register("Shortcut05", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut05
        {
            get { return (string)GetValue(Shortcut05Property); }
            set { SetValue(Shortcut05Property, value); }
        }

        /// <summary>
        /// Slots are independent: leaving a middle slot unset does not shift later slots down.
        /// </summary>
        public static readonly DependencyProperty Shortcut05DescriptionProperty =
        DependencyProperty.Register("Shortcut05Description", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut05Description
        {
            get { return (string)GetValue(Shortcut05DescriptionProperty); }
            set { SetValue(Shortcut05DescriptionProperty, value); }
        }

        public static readonly DependencyProperty Shortcut06Property =
        DependencyProperty.Register("Shortcut06", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut06
        {
            get { return (string)GetValue(Shortcut06Property); }
            set { SetValue(Shortcut06Property, value); }
        }

        public static readonly DependencyProperty Shortcut06DescriptionProperty =
        DependencyProperty.Register("Shortcut06Description", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut06Description
        {
            get { return (string)GetValue(Shortcut06DescriptionProperty); }
            set { SetValue(Shortcut06DescriptionProperty, value); }
        }

        /// <summary>
        /// The seventh pair is the last slot the class provides. Any further shortcuts would need
        /// new properties.
        /// </summary>
        public static readonly DependencyProperty Shortcut07Property =
        DependencyProperty.Register("Shortcut07", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        public string Shortcut07
        {
            get { return (string)GetValue(Shortcut07Property); }
            set { SetValue(Shortcut07Property, value); }
        }

        public static readonly DependencyProperty Shortcut07DescriptionProperty =
        DependencyProperty.Register("Shortcut07Description", typeof(string), typeof(CustomToolTip), new PropertyMetadata(null));

        /// <summary>
        /// The wrapper follows the same GetValue/SetValue rule as every other property here.
        /// </summary>
        public string Shortcut07Description
        {
            get { return (string)GetValue(Shortcut07DescriptionProperty); }
            set { SetValue(Shortcut07DescriptionProperty, value); }
        }
    }
}
