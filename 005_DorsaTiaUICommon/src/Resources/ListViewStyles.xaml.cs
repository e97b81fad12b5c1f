using System;
using System.Windows;
using System.Windows.Input;

using DorsaTia.UI.Common.CustomControls;

namespace DorsaTia.UI.Common.Resources
{
    /// <summary>
    /// The interface logic for the list view styles resource.
    /// This class holds all the events and logic as needed to wire up the default
    /// behaviours to the ClipListViewItem control that is defined in these styles.
    /// </summary>
    public partial class ListViewStyles
    {
        #region Methods
        /// <summary>
        /// Is the mouse within the bounds of the Control. This is a much more forgiving test
        /// than to see if the mouse is over the control. This allows the design to make the icon
        /// buttons appear to be buttons with larger surface areas than they physically are.
        /// </summary>
        /// <param name="e">The provided 'sender' object, to cast to the 'FrameworkElement'</param>
        /// <param name="args">Event args</param>
        /// <returns>True if the mouse coordinates are within the bounding box of the element</returns>
        private static bool MouseIsWithinControl(FrameworkElement e, MouseEventArgs args)
        {
            var pos = args.GetPosition(e);
            // Bounds are exclusive and use Width/Height, not ActualWidth/ActualHeight. With Width
            // 24, X = 23.5 counts as inside but X = 24 or X = 0 does not.
            return pos.X > 0 && pos.X < e.Width && pos.Y > 0 && pos.Y < e.Height;
        }

        /// <summary>
        /// Attempt to delete and animate the parent list view item
        /// </summary>
        /// <param name="sender">The sender that triggered this event</param>
        /// <param name="e">The mouse event args</param>
        private void OnDeleteItemButtonClick(object sender, MouseButtonEventArgs e)
        {
            // This is a direct cast, so it throws if the sender is not a FrameworkElement. These
            // handlers expect to be wired to elements in the item template.
            var fe = (FrameworkElement) sender;
            // Only the delete action checks the pointer position, so a delete is dropped if the
            // pointer has left the icon's box by the time this handler runs.
            if (!MouseIsWithinControl(fe, e)) return;
            // The ClipListViewItem found by walking up from the clicked icon is the item acted on.
            // The icon carries no data of its own.
            var listItem = fe.FindAncestor<ClipListViewItem>();
            // An icon used outside a ClipListViewItem does nothing.
            if (listItem == null) return;
            listItem.DeleteItemWithAnimation();
        }

        /// <summary>
        /// Attempt to paste the parent list view item
        /// </summary>
        /// <param name="sender">The sender that triggered this event</param>
        /// <param name="e">The mouse event args</param>
// ReSharper disable once AsyncVoidMethod
        private async void OnPasteOnlyItemButtonClick(object sender, MouseButtonEventArgs e)
        {
            var fe = (FrameworkElement) sender;
            // Unlike delete, the paste and copy actions run without the bounds check.
            var listItem = fe.FindAncestor<ClipListViewItem>();
            if (listItem == null) return;
            // Every handler in this class passes false to the item action.
            await listItem.PasteItemWithAnimation(false);
        }

        /// <summary>
        /// Attempt to copy the parent list view item
        /// </summary>
        /// <param name="sender">The sender that triggered this event</param>
        /// <param name="e">The mouse event args</param>
// ReSharper disable once AsyncVoidMethod
        private async void OnCopyItemButtonClick(object sender, MouseButtonEventArgs e)
        {
            var fe = (FrameworkElement) sender;
            var listItem = fe.FindAncestor<ClipListViewItem>();
            if (listItem == null) return;
            await listItem.CopyItemWithAnimation(false);
        }

        /// <summary>
        /// Attempt to paste, copy or paste and copy the parent list view item,
        /// depending on the modifier keys held down
        /// </summary>
        /// <param name="sender">The sender that triggered this event</param>
        /// <param name="e">The mouse event args</param>
// ReSharper disable once AsyncVoidMethod
        private async void OnPasteItemButtonClick(object sender, MouseButtonEventArgs e)
        {
            var fe = (FrameworkElement) sender;
            var listItem = fe.FindAncestor<ClipListViewItem>();
            if (listItem == null) return;

            // Control is checked first, so holding Control and Shift together pastes only. No
            // modifier gives paste-and-copy.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                await listItem.PasteItemWithAnimation(false);
            }
            else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                await listItem.CopyItemWithAnimation(false);
            }
            else
            {
                await listItem.PasteAndCopyItemWithAnimation(false);
            }
        }

        /// <summary>
        /// Attempt to paste the parent list view item and copy the current state
        /// </summary>
        /// <param name="sender">The sender that triggered this event</param>
        /// <param name="e">The mouse event args</param>
// ReSharper disable once AsyncVoidMethod
        private async void OnPasteAndCopyItemButtonClick(object sender, MouseButtonEventArgs e)
        {
            var fe = (FrameworkElement)sender;
            var listItem = fe.FindAncestor<ClipListViewItem>();
            if (listItem == null) return;
            await listItem.PasteAndCopyItemWithAnimation(false);
        }
        #endregion
    }
}
