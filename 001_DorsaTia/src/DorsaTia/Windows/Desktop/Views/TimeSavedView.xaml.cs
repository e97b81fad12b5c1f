/*
 * Dialog code-behind that lets Escape act like a click on the close button, first showing the
 * button as pressed and then raising its Click event. The window also takes focus when the mouse
 * moves over its layout root.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DorsaTia.UI.Common;
using DorsaTia.UI.Common.CustomControls;

namespace DorsaTia.Windows.Desktop.Views
{
    public partial class TimeSavedView : DialogWindow
    {
        public TimeSavedView()
        {
            InitializeComponent();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // When Alt is involved, WPF reports the key as Key.System and puts the real key in
            // SystemKey, so that value is read instead.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (key == Key.Escape)
            {
                SimulateButtonPressed(ButtonCloseButton);
            }

            base.OnKeyUp(e);
        }

        private void LayoutRoot_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsFocused)
            {
                Focus();
            }
        }

        private static void SimulateButtonPressed(IInputElement button)
        {
            typeof(System.Windows.Controls.Button).GetMethod("set_IsPressed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(button, new object[] { true });
            InvokeAfterDelay(() => button.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent)), 200);
        }
    }
}
