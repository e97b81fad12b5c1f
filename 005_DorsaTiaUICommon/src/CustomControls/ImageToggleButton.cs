/*
 * A toggle button that stores on and off images and a hover background brush as dependency
 * properties. It exposes its checked state through the ISwitcher members. On maps to IsChecked,
 * Switch either forces that state or flips it, and the interface's Tag returns the element's own
 * Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DorsaTia.Logic.Base;

namespace DorsaTia.UI.Common.CustomControls
{
  public class ImageToggleButton : ToggleButton, ISwitcher
  {
    #region Construction
    public ImageToggleButton()
    {
    }
    #endregion


    #region Properties
    // StateOffImageSource DP.
    public static readonly DependencyProperty StateOffImageSourceProperty = DependencyProperty.Register( "StateOffImageSource", typeof( ImageSource ), typeof( ImageToggleButton ), new PropertyMetadata( null ) );
    // StateOnImageSource DP.
    public static readonly DependencyProperty StateOnImageSourceProperty = DependencyProperty.Register( "StateOnImageSource", typeof( ImageSource ), typeof( ImageToggleButton ), new PropertyMetadata( null ) );
    // PointerOverBackgroundBrush DP.
    public static readonly DependencyProperty PointerOverBackgroundBrushProperty = DependencyProperty.Register( "PointerOverBackgroundBrush", typeof( Brush ), typeof( ImageToggleButton ), new PropertyMetadata( null ) );

    public bool On
    {
      // Only an explicit true counts as on; false and the indeterminate null both read as off.
      get { return IsChecked == true; }
      // Setting On always writes a definite true or false, never null.
      set { IsChecked = value; }
    }
    public ImageSource StateOffImageSource
    {
      get { return (ImageSource)GetValue( StateOffImageSourceProperty ); }
      set { SetValue( StateOffImageSourceProperty, value ); }
    }
    public ImageSource StateOnImageSource
    {
      get { return (ImageSource)GetValue( StateOnImageSourceProperty ); }
      set { SetValue( StateOnImageSourceProperty, value ); }
    }
    public Brush PointerOverBackgroundBrush                                             
    {
      get { return (Brush)GetValue( PointerOverBackgroundBrushProperty ); }
      set { SetValue( PointerOverBackgroundBrushProperty, value ); }
    }
    #endregion

    #region ISwitcher
    /// <summary>
    /// With no argument the state flips from IsChecked, so a user click counts; with true or false
    /// it is forced to that value.
    /// </summary>
    public void Switch( bool? on = null )
    {
      // Example: when IsChecked is null, On reads false, so Switch() sets IsChecked to true.
      On        = on.HasValue ? on.Value : !On;
      IsChecked = On;
    }
    
    object ISwitcher.Tag
    {
      // The explicit implementation lets the interface expose the framework's Tag object without
      // storing a second value.
      get { return Tag; }
    }
    #endregion
  }
}
