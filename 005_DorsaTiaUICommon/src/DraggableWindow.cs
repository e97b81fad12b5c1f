using System;
using System.Windows;
using System.Windows.Input;

namespace DorsaTia.UI.Common
{
    /// <summary>
    /// A window dragged by a left press not handled by a child; OnMoved runs after a drag that moved it.
    /// </summary>
    public class DraggableWindow : Window
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
            {
                return;
            }
            double left = Left;
            double top = Top;
            // DragMove returns when the button is released.
            DragMove();
            if (left != Left || top != Top)
            {
                OnMoved(EventArgs.Empty);
            }
        }

        protected virtual void OnMoved(EventArgs e)
        {
        }
    }
}
