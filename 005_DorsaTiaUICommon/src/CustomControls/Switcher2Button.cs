/*
 * A toggle button that takes its default style from a style keyed to its own type rather than from
 * ToggleButton's.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace DorsaTia.UI.Common.CustomControls
{
  public class Switcher2Button : ToggleButton
  {
    #region Construction
    static Switcher2Button()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( Switcher2Button ), new FrameworkPropertyMetadata( typeof( Switcher2Button ) ) );
    }

    public Switcher2Button()
    {
    }
    #endregion // Construction
  }
}
