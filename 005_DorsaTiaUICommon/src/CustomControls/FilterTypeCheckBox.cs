/*
 * A check box that holds two bindable images, one for the unchecked state and one for the checked
 * state, for a style or template to display. The class has no logic of its own beyond storing them
 * as dependency properties. In the designer it fills both with placeholder pictures so the control
 * has something to show.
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
  public class FilterTypeCheckBox : CheckBox
  {
    #region Properties 
    [Description("The image displayed on the check box when in its 'Off' state.")]
    [Category("Common Properties")]
    public ImageSource StateOffImageSource
    {
      // Reads through the as cast, so an unset image comes back as null.
      get
      {
        return GetValue( StateOffImageSourceProperty ) as ImageSource;
      }
      set
      {
        SetValue( StateOffImageSourceProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for StateOffImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StateOffImageSourceProperty =
        DependencyProperty.Register( "StateOffImageSource", typeof( ImageSource ), typeof( FilterTypeCheckBox ) );
    [Description("The image displayed on the check box when in its 'On' state.")]
    [Category("Common Properties")]
    public ImageSource StateOnImageSource
    {
      get
      {
        return GetValue( StateOnImageSourceProperty ) as ImageSource;
      }
      set
      {
        SetValue( StateOnImageSourceProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for StateOnImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StateOnImageSourceProperty =
        DependencyProperty.Register( "StateOnImageSource", typeof( ImageSource ), typeof( FilterTypeCheckBox ) );
    #endregion // Properties
    #region Construction 
    /// <summary>
    /// Outside the designer both images stay null until a caller or a style sets them.
    /// </summary>
    public FilterTypeCheckBox()
    {
      // GetIsInDesignMode is true only when a visual designer hosts the control, so these
      // placeholders never appear at run time.
      if( DesignerProperties.GetIsInDesignMode( this ) )
      {
        StateOffImageSource = new BitmapImage( new Uri( "Vu_Common;component/Resources/Excluding.png", UriKind.Relative ) );
        StateOnImageSource  = new BitmapImage( new Uri( "Vu_Common;component/Resources/Including.png", UriKind.Relative ) );
      }
    }
    #endregion // Construction 
  }
}
