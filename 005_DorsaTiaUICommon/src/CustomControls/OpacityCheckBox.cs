using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DorsaTia.UI.Common.CustomControls
{
  /// <summary>
  /// Check box carrying on and off texts for its template to show; the texts are null at run time
  /// unless set.
  /// </summary>
  public class OpacityCheckBox : CheckBox
  {
    #region Construction 
    public OpacityCheckBox()
    {
      if( DesignerProperties.GetIsInDesignMode( this ) )
      {
        TextOn  = "On";
        TextOff = "Off";
      }
    }
    #endregion // Construction 
    #region Properties 
    // text on state
    [Category("Common Properties")]
    [Description("The on state text.")]
    public string TextOn
    {
      get
      {
        return GetValue( TextOnProperty ) as string;
      }
      set
      {
        SetValue( TextOnProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for TextOn.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TextOnProperty =
        DependencyProperty.Register( "TextOn", typeof( string ), typeof( OpacityCheckBox ) );

    // text off state
    [Description("The off state text.")]
    [Category("Common Properties")]
    public string TextOff
    {
      get
      {
        return GetValue( TextOffProperty ) as string;
      }
      set
      {
        SetValue( TextOffProperty, value );
      }
    }
    // Using a DependencyProperty as the backing store for TextOff.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TextOffProperty =
        DependencyProperty.Register( "TextOff", typeof( string ), typeof( OpacityCheckBox ) );
    #endregion // Properties
  }
}
