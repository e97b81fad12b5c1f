/*
 * A toggle button carrying three bindable images, for its off, hover and on looks, for a style or
 * template to choose from. The class holds no selection logic: each image is a plain dependency
 * property whose getter returns null when unset. In the designer the constructor fills all three
 * with distinct placeholder pictures so the button has something to render.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorsaTia.UI.Common.CustomControls
{
  public class SwitcherButton : ToggleButton
  {
    #region Properties 
    [Description("The image displayed on the button when in its 'Off' state.")]
    [Category("Common Properties")]
    public ImageSource StateOffImageSource
    {
      get
      {
        // The as cast turns an unset value into null rather than throwing.
        return GetValue( StateOffImageSourceProperty ) as ImageSource;
      }
      set
      {
        SetValue( StateOffImageSourceProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for StateOffImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StateOffImageSourceProperty =
        DependencyProperty.Register( "StateOffImageSource", typeof( ImageSource ), typeof( SwitcherButton ) );

    [Description("The image displayed on the button when in its 'Hover' state.")]
    [Category("Common Properties")]
    public ImageSource StateHoverImageSource
    {
      get
      {
        // Nothing in this class reacts to the pointer; the hover image is only stored for whatever
        // binds to it.
        return GetValue( StateHoverImageSourceProperty ) as ImageSource;
      }
      set
      {
        SetValue( StateHoverImageSourceProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for StateHoverImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StateHoverImageSourceProperty =
        DependencyProperty.Register( "StateHoverImageSource", typeof( ImageSource ), typeof( SwitcherButton ) );

    [Description("The image displayed on the button when in its 'On' state.")]
    [Category("Common Properties")]
    public ImageSource StateOnImageSource
    {
      get
      {
        // Returns null until a caller, a style or the design-time constructor sets it.
        return GetValue( StateOnImageSourceProperty ) as ImageSource;
      }
      set
      {
        SetValue( StateOnImageSourceProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for StateOnImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StateOnImageSourceProperty =
        DependencyProperty.Register( "StateOnImageSource", typeof( ImageSource ), typeof( SwitcherButton ) );
    #endregion // Properties
    #region Construction 
    public SwitcherButton()
    {
      // This is true only under a visual designer, so at run time all three images start as null.
      if( DesignerProperties.GetIsInDesignMode( this ) )
      {
        // Each state gets a different placeholder so the three looks can be told apart while
        // designing.
        StateOffImageSource     = new BitmapImage( new Uri( "Vu_Common;component/Resources/Rec.png", UriKind.Relative ) );
        StateHoverImageSource   = new BitmapImage( new Uri( "Vu_Common;component/Resources/Ins.png", UriKind.Relative ) );
        StateOnImageSource      = new BitmapImage( new Uri( "Vu_Common;component/Resources/Opt.png", UriKind.Relative ) );
      }
    }
    #endregion // Construction 
  }
}
