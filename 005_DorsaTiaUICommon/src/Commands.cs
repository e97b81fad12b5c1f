/*
 * Nine shared routed commands for clip actions such as making a clip the current clipboard,
 * pasting, deleting, toggling favorite or pinned state and editing; controls raise them, and a
 * CommandBinding up the element tree supplies the handler.
 */
using System.Windows.Input;

namespace DorsaTia.UI.Common
{
    public static class Commands
    {
        /// <summary>
        /// Each is created with no name, owner or input gestures, so none has a default key.
        /// </summary>
        public static readonly RoutedCommand ClipShouldBeCurrentClipboard = new RoutedCommand();
        public static readonly RoutedCommand ClipShouldBePasted = new RoutedCommand();
        public static readonly RoutedCommand ClipShouldBeCurrentClipboardAndPasted = new RoutedCommand();
        public static readonly RoutedCommand CurrentClipboardShouldBePasted = new RoutedCommand();
        public static readonly RoutedCommand ClipShouldBeDeleted = new RoutedCommand();
        public static readonly RoutedCommand ClipIsFavoriteToggled = new RoutedCommand();
        public static readonly RoutedCommand ClipIsPinnedToggled = new RoutedCommand();
        public static readonly RoutedCommand ClipEdit = new RoutedCommand();
        public static readonly RoutedCommand ItemAddedToFavorites = new RoutedCommand();
    }
}
