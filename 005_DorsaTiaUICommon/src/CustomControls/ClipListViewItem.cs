using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DorsaTia.UI.Common.CustomControls
{
    /// <summary>
    /// Item of a ClipListView. Its actions run the shared Commands with the item's content as
    /// parameter, so the list's command bindings decide what happens.
    /// </summary>
    public class ClipListViewItem : ListViewItem
    {
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(ClipListViewItem));

        public static bool PastingTargetExists { get; set; }

        /// <summary>
        /// When set, the item under the mouse shows its long preview.
        /// </summary>
        public static bool ExpandOnMouseHover { get; set; }

        /// <summary>
        /// When set, the item under the mouse shows its tooltip.
        /// </summary>
        public static bool PopupOnMouseHover { get; set; }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public void DeleteItemWithAnimation()
        {
            _ = RunWithAnimationAsync(Commands.ClipShouldBeDeleted, false);
        }

        public Task PasteItemWithAnimation(bool skipAnimation)
        {
            return RunWithAnimationAsync(Commands.ClipShouldBePasted, skipAnimation);
        }

        public Task CopyItemWithAnimation(bool skipAnimation)
        {
            return RunWithAnimationAsync(Commands.ClipShouldBeCurrentClipboard, skipAnimation);
        }

        public Task PasteAndCopyItemWithAnimation(bool skipAnimation)
        {
            return RunWithAnimationAsync(Commands.ClipShouldBeCurrentClipboardAndPasted, skipAnimation);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            IsExpanded = ExpandOnMouseHover;
            ToolTipService.SetIsEnabled(this, PopupOnMouseHover);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsExpanded = false;
        }

        private async Task RunWithAnimationAsync(RoutedCommand command, bool skipAnimation)
        {
            if (!skipAnimation)
            {
                // A short flash shows which item the action applies to.
                BeginAnimation(OpacityProperty, new DoubleAnimation(0.3, 1.0, TimeSpan.FromMilliseconds(200)));
                await Task.Delay(200);
            }
            command.Execute(Content, this);
        }
    }
}
