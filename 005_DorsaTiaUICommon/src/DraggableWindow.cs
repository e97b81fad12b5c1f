using System;
using System.Windows;
using System.Windows.Input;

namespace DorsaTia.UI.Common
{
    /// <summary>
    /// A window that is dragged by a left press anywhere on it not handled by a child; OnMoved runs
    /// after a drag that changed its position.
    /// </summary>
    public class DraggableWindow : Window
    {
        public event EventHandler Moved;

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
            Moved?.Invoke(this, e);
        }
    }
}
