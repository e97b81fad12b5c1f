using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorsaTia.UI.Common.CustomControls
{
    /// <summary>
    /// Text filter box; the Down key raises MoveFocusToListView.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly RoutedEvent MoveFocusToListViewEvent = EventManager.RegisterRoutedEvent(
            "MoveFocusToListView", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WatermarkTextBox));

        public event RoutedEventHandler MoveFocusToListView
        {
            add { AddHandler(MoveFocusToListViewEvent, value); }
            remove { RemoveHandler(MoveFocusToListViewEvent, value); }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Base runs first, so normal text input handling is kept.
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Down)
            {
                // Handled in the preview phase, so the TextBox never acts on Down and only the
                // event is raised.
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(MoveFocusToListViewEvent, this));
            }
        }
    }
}
