using System.Windows;
using System.Windows.Controls.Primitives;

namespace DorsaTia.UI.Common.CustomControls
{
  public class Switcher2Button : ToggleButton
  {
    #region Construction
    static Switcher2Button()
    {
      // Overrides the default style key of SwitcherButton, not of this type, so this class keeps
      // the ToggleButton style.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( SwitcherButton ), new FrameworkPropertyMetadata( typeof( SwitcherButton ) ) );
    }

    public Switcher2Button()
    {
    }
    #endregion // Construction
  }
}
