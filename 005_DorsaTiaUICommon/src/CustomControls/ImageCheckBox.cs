/*
 * A check box with bindable images for its checked and unchecked states, plus an image opacity,
 * for a style or template to use. The constructor starts the opacity at 1. In the designer only,
 * it puts the same placeholder picture into both image slots. No state-switching logic lives in
 * the class itself; all three values are plain dependency properties.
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
  public class ImageCheckBox : CheckBox
  {
    #region Properties 
    [Description("The image representing ON state")]
    [Category("Common Properties")]
    public ImageSource StateOnImageSource
    {
      get
      {
        // Returns null through the as cast when no image has been set.
        return GetValue( StateOnImageSourceProperty ) as ImageSource;
      }
      set
      {
        SetValue( StateOnImageSourceProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for StateOnImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StateOnImageSourceProperty =
        DependencyProperty.Register( "StateOnImageSource", typeof( ImageSource ), typeof( ImageCheckBox ) );

    [Description("The image representing OFF state")]
    [Category("Common Properties")]
    public ImageSource StateOffImageSource
    {
      get
      {
        // Like the on image, an unset value reads as null.
        return GetValue( StateOffImageSourceProperty ) as ImageSource;
      }
      set
      {
        SetValue( StateOffImageSourceProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for StateOffImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StateOffImageSourceProperty =
        DependencyProperty.Register( "StateOffImageSource", typeof( ImageSource ), typeof( ImageCheckBox ) );


    // opacity
    [Category("Common Properties")]
    [Description("The button image opacity")]
    public double ImageOpacity
    {
      get
      {
        // Unboxes the stored double; the registered default with no metadata is 0.0.
        return (double)GetValue( ImageOpacityProperty );
      }
      set
      {
        SetValue( ImageOpacityProperty, value );
      }
    }
    public static readonly DependencyProperty ImageOpacityProperty = DependencyProperty.Register( "ImageOpacity", typeof( double ), typeof( ImageCheckBox ) );

    #endregion // Properties
    #region Construction 
    public ImageCheckBox()
    {
      // Overrides that 0.0 default so the image is fully opaque unless a caller or a style lowers
      // it.
      ImageOpacity = 1;
      if( DesignerProperties.GetIsInDesignMode( this ) )
      {
        // Both states receive the same placeholder image in the designer.
        StateOnImageSource  = new BitmapImage( new Uri( "Vu_Common;component/Resources/Delete.png", UriKind.Relative ) );
        StateOffImageSource = new BitmapImage( new Uri( "Vu_Common;component/Resources/Delete.png", UriKind.Relative ) );
      }
    }
    #endregion // Construction 
  }
}
