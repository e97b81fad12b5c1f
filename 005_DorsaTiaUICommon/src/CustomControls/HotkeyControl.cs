using System.Windows.Controls;
using System.Windows.Input;

namespace DorsaTia.UI.Common.CustomControls
{
    /// <summary>
    /// Shows the key combination pressed in it, e.g. "Control, Shift+V".
    /// </summary>
    public class HotkeyControl : TextBox
    {
        public HotkeyControl()
        {
            IsReadOnly = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Handled first, so Tab, Backspace and every other key are captured instead of acting.
            e.Handled = true;
            // Alt combinations arrive as Key.System, with the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin)
            {
                // A modifier alone leaves the text as it was until a non-modifier key arrives.
                return;
            }
            Text = Keyboard.Modifiers == ModifierKeys.None ? key.ToString() : Keyboard.Modifiers + "+" + key;
        }
    }
}
