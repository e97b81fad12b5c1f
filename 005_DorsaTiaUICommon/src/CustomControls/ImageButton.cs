/*
 * A button that exposes its picture settings as dependency properties, for a template or style to
 * bind to: a normal image, a pressed image, an opacity and a stretch mode. The class only stores
 * these values and contains no code of its own that switches between the two images. The
 * constructor sets the opacity to fully opaque. In the designer only, it also sets a placeholder
 * normal image.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace DorsaTia.UI.Common.CustomControls
{
  public class ImageButton : Button
  {
    public ImageButton()
    {
      // A double dependency property registered without metadata defaults to 0, so without this
      // line the image opacity would read 0 until set.
      ImageOpacity = 1;
      if( DesignerProperties.GetIsInDesignMode( this ) )
      {
        ImageSourceNormal  = new BitmapImage( new Uri( "Vu_Common;component/Resources/Delete.png", UriKind.Relative ) );
      }
    }

    // normal image
    [Category("Common Properties")]
    [Description("The image displayed on the button")]
    public ImageSource ImageSourceNormal
    {
      get
      {
        // The as cast returns null when no image has been set.
        return GetValue( ImageSourceNormalProperty ) as ImageSource;
      }
      set
      {
        SetValue( ImageSourceNormalProperty, value );
      }
    }
    //  Using a DependencyProperty as the backing store for ImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ImageSourceNormalProperty =  DependencyProperty.Register( "ImageSourceNormal", typeof( ImageSource ), typeof( ImageButton ) );

    // pressed image
    [Category("Common Properties")]
    [Description("The image displayed on the button if button pressed")]
    public ImageSource ImageSourcePressed
    {
      get
      {
        return GetValue( ImageSourcePressedProperty ) as ImageSource;
      }
      set
      {
        SetValue( ImageSourcePressedProperty, value );
      }
    }
    public static readonly DependencyProperty ImageSourcePressedProperty = DependencyProperty.Register( "ImageSourcePressed", typeof( ImageSource ), typeof( ImageButton ) );

    // opacity
    [Category("Common Properties")]
    [Description("The button image opacity")]
    public double ImageOpacity
    {
      get
      {
        // The unboxing cast works even when the property is unset, because the registered default
        // is a boxed 0.0.
        return (double)GetValue( ImageOpacityProperty );
      }
      set
      {
        SetValue( ImageOpacityProperty, value );
      }
    }
    public static readonly DependencyProperty ImageOpacityProperty = DependencyProperty.Register( "ImageOpacity", typeof( double ), typeof( ImageButton ) );

    // stretch
    [Category("Common Properties")]
    [Description("The button image stretch behavior")]
    public System.Windows.Media.Stretch ImageStretch
    {
      get
      {
        // With no metadata the default is the enum's zero value, Stretch.None, so the image keeps
        // its natural size unless this is set.
        return (System.Windows.Media.Stretch)GetValue( ImageStretchProperty );
      }
      set
      {
        SetValue( ImageStretchProperty, value );
      }
    }
    public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register( "ImageStretch", typeof( System.Windows.Media.Stretch ), typeof( ImageButton ) );
  }

}
