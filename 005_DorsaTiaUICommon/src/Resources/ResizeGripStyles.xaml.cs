/*
 * Drives mouse resizing through grips, with one handler set for horizontal and one for vertical. A
 * single left-button press captures the mouse on the grip and runs the start command, passing the
 * grip as both parameter and target. While the grip holds capture, each mouse move runs the update
 * command, and the button release runs the end command and then frees capture. Mouse capture is
 * the shared state: moves and releases with no prior single-click press are ignored.
 */
using System.Windows;
using System.Windows.Input;

using DorsaTia.UI.Common.CustomControls;

namespace DorsaTia.UI.Common.Resources
{
    /// <summary>
    /// The interface implementation for the resize grip styles resources.
    /// This class provides all the default behaviour for the grips. This behaviour
    /// can be overwritten in derived classes.
    /// </summary>
    public partial class ResizeGripStyles
    {
        #region Horizontal Resizing
        private void ResizeGrip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double and later clicks of a sequence return here, so they neither capture the mouse
            // nor start a resize.
            if (e.ClickCount != 1) return;
            (sender as FrameworkElement).CaptureMouse();
            CustomResizeGrip.StartResizeCommand.Execute(sender as FrameworkElement, sender as FrameworkElement);
            // Marking the event handled stops it from bubbling on to ancestor elements.
            e.Handled = true;
        }

        private void ResizeGrip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var elem = sender as FrameworkElement;
            if (!elem.IsMouseCaptured) return;
            // The end command runs while the grip still holds capture, before it is released
            // below.
            CustomResizeGrip.EndResizeCommand.Execute(null, elem);
            elem.ReleaseMouseCapture();
            e.Handled = true;
        }

        private void ResizeGrip_MouseMove(object sender, MouseEventArgs e)
        {
            var elem = sender as FrameworkElement;
            if (!elem.IsMouseCaptured) return;
            CustomResizeGrip.UpdateSizeCommand.Execute(null, elem);
            e.Handled = true;
        }
        #endregion

        #region Vertical Resizing
        private void ResizeGripVertical_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 1) return;
            (sender as FrameworkElement).CaptureMouse();
            CustomResizeGrip.StartVerticalResizeCommand.Execute(sender as FrameworkElement, sender as FrameworkElement);
            e.Handled = true;
        }

        private void ResizeGripVertical_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var elem = sender as FrameworkElement;
            if (!elem.IsMouseCaptured) return;
            CustomResizeGrip.EndVerticalResizeCommand.Execute(null, elem);
            elem.ReleaseMouseCapture();
            e.Handled = true;
        }

        private void ResizeGripVertical_MouseMove(object sender, MouseEventArgs e)
        {
            var elem = sender as FrameworkElement;
            if (!elem.IsMouseCaptured) return;
            CustomResizeGrip.UpdateVerticalSizeCommand.Execute(null, elem);
            e.Handled = true;
        }
        #endregion
    }
}
