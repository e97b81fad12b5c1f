using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DorsaTia.Win.Common.Engine;

namespace DorsaTia.UI.Common.CustomControls
{
    /// <summary>
    /// List of clips or patterns; its items are ClipListViewItems. A letter typed in the list
    /// raises MoveFocusToTextFilter.
    /// </summary>
    public class ClipListView : ListView
    {
        public static readonly RoutedCommand OpenDatabaseRowCommand = new RoutedCommand();
        public static readonly RoutedCommand ToggleFocusCommand = new RoutedCommand();
        public static readonly RoutedCommand MarkAsLimitationCommand = new RoutedCommand();

        public static readonly RoutedEvent MoveFocusToTextFilterEvent = EventManager.RegisterRoutedEvent(
            "MoveFocusToTextFilter", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ClipListView));

        public event RoutedEventHandler MoveFocusToTextFilter
        {
            add { AddHandler(MoveFocusToTextFilterEvent, value); }
            remove { RemoveHandler(MoveFocusToTextFilterEvent, value); }
        }

        /// <summary>
        /// The scroll viewer of the template; null before the template is applied.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get
            {
                DependencyObject element = this;
                // Follows only the first child at each level, so a ScrollViewer elsewhere in the
                // template is not found.
                while (element != null && !(element is ScrollViewer))
                {
                    element = VisualTreeHelper.GetChildrenCount(element) > 0 ? VisualTreeHelper.GetChild(element, 0) : null;
                }
                return (ScrollViewer)element;
            }
        }

        public void Refresh()
        {
            // Rebuilds the item view, so changed filter or sort criteria take effect.
            Items.Refresh();
        }

        /// <summary>
        /// Ctrl plus a digit pastes the item with that number (1 is the first); 0 pastes the
        /// current clipboard.
        /// </summary>
        public void OnKeyDownEx(KeyEventArgs e, DorsaTiaView view)
        {
            int number = KeyboardHook.GetNumberFromNumKey(e.Key);
            if (number == 0)
            {
                Commands.CurrentClipboardShouldBePasted.Execute(null, this);
            }
            else if (number <= Items.Count)
            {
                // Items is zero-based: number 1 pastes Items[0].
                Commands.ClipShouldBePasted.Execute(Items[number - 1], this);
            }
            // Marked handled in every case, so the key goes no further.
            e.Handled = true;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a ClipListViewItem, which the item actions need.
            return new ClipListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ClipListViewItem;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only letters without modifiers move focus, so Shift, Ctrl and Alt combinations stay
            // in the list.
            if (Keyboard.Modifiers == ModifierKeys.None && e.Key >= Key.A && e.Key <= Key.Z)
            {
                RaiseEvent(new RoutedEventArgs(MoveFocusToTextFilterEvent, this));
            }
            // Base still runs, so the list also gets the key after the event is raised.
            base.OnKeyDown(e);
        }
    }
}
