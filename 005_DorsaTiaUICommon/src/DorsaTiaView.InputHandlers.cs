/*
 * Handles the window's lifecycle and input events by forwarding each user action to one of the
 * Controller's Model*Async methods. Closing is cancelled unless Shutdown is set, and the model
 * then handles the close request. Click handlers read a clip or pattern from the current list or
 * GUI, return early on null, and often clear the list selection before passing the item on. Key
 * presses map to page navigation, filter reset, hiding views or deletion. DisplayCurrentPageAsync
 * refreshes the current clip and then only the collection for the page being shown.
 */
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.Win.Common.Engine;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DorsaTia.UI.Common
{
    public abstract partial class DorsaTiaView : Window
    {
        /// <summary>
        /// Because this override is async void, WPF reads e.Cancel as soon as the method reaches
        /// its first await, so the cancel decision has to be made before awaiting.
        /// </summary>
        protected override async void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (Shutdown)
                {
                    e.Cancel = false;
                    return;
                }
                else
                {
                    // Every close that is not part of a shutdown is cancelled here, so the window
                    // stays open and the model decides what to do next.
                    e.Cancel = true;
                }

                // De-couple.
                Task.WaitAny(
                    Task.Run(() => Controller.DorsaTiaSettings.Save()),
                    Task.Delay(500));

                // Task.WaitAny blocks the UI thread for at most 500 ms while settings are saved,
                // and only then does the model get the closing call.
                await Controller.ModelOnWindowClosingAsync();
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, because an exception escaping an
                // async void handler is raised on the dispatcher.
                ex.DebugEx(nameof(OnClosing));
            }
        }

        protected override async void OnClosed(EventArgs e)
        {
            // Raises Closed, which OnWindowClosed turns into ViewClosed.
            base.OnClosed(e);
            // The model is notified only after base.OnClosed has raised Closed.
            await Controller.ModelOnWindowClosedAsync();
        }

        protected async void OnTextChanged_TextFilterTextBox(
            object sender, TextChangedEventArgs e)
        {
            // This skips text that is set during initialisation or through SetSilently, so only
            // user typing applies the filter.
            if (Initializing || SetSilently)
            {
                return;
            }

            await ApplyTextFilterAsync(
                TextFilterTextBoxProxy.Text, IsDisplayingHistory());

            // The page is checked again after the await, so focus moves back to the list only if
            // the history page is still showing.
            if (IsDisplayingHistory())
            {
                SetFocusOnCurrentPageListView();
            }
        }

        private async void OnClick_CopyCurrentClipButton(
            object sender, RoutedEventArgs e)
        {
            IClip currentClip = GetCurrentClipFromCurrentPageListView();

            if (currentClip == null)
            {
                return;
            }

            // Setting the index to -1 clears the history selection before the clip is pasted.
            HistoryListViewProxy.SelectedIndex = -1;
            await Controller.ModelPasteClipAsync(currentClip, CurrentClipboardSource.LocalCopyButton);
        }

        private async void OnClick_TimestampSearchButton(
            object sender, RoutedEventArgs e)
        {
            await Controller.ModelAddTimestampPatternAsync(GetTimestampPatternFromGUI());
        }

        private async void OnClick_PasteCurrentClipboardButton(
            object sender, RoutedEventArgs e)
        {
            ClipListView clipListView = (ClipListView)sender;

            // A click that comes from the history list pastes the current clipboard content and
            // ignores the selected clip. Other senders paste the current page's clip, with
            // AnyButton as the source.
            if (clipListView != null &&
                clipListView.Name == ClipListView_History_Name)
            {
                await Controller.ModelPasteCurrentClipboardAsync();
                return;
            }

            IClip currentClip = GetCurrentClipFromCurrentPageListView();

            if (currentClip == null)
            {
                return;
            }

            HistoryListViewProxy.SelectedIndex = -1;

            await Controller.ModelPasteClipAsync(
                currentClip,
                CurrentClipboardSource.AnyButton);
        }

        private async void OnClick_EditCurrentHistoryClip(
            object sender, RoutedEventArgs e)
        {
            IClip currentClip;

            // The as cast gives null when nothing is selected, and that null is passed to the
            // model. The selection is cleared before awaiting, so the list does not stay selected
            // while the edit runs.
            currentClip = HistoryListViewProxy.SelectedItem as IClip;
            HistoryListViewProxy.SelectedItem = null;

            await Controller.ModelEditHistoryClipAsync(currentClip);
        }

        private async void OnClick_EditCurrentFavoritesClip(
            object sender, RoutedEventArgs e)
        {
            IClip currentClip;

            currentClip = FavoritesListViewProxy.SelectedItem as IClip;
            FavoritesListViewProxy.SelectedItem = null;

            await Controller.ModelEditFavoriteClipAsync(currentClip);
        }

        protected async void OnClick_EditTimestampSearchTemplateButton(
            object sender, RoutedEventArgs e)
        {
            ITimestampPattern timestampPattern =
                GetTimestampPatternFromGUI();

            // A null pattern means the GUI gave no usable pattern, so nothing is added.
            if (timestampPattern == null)
            {
                return;
            }

            await Controller.ModelAddTimestampPatternAsync(timestampPattern);
        }

        protected async void OnClick_GuidSearchButton(
            object sender, RoutedEventArgs e)
        {
            IGuidPattern guidPattern = GetGuidPatternFromGUI();

            if (guidPattern == null)
            {
                return;
            }

            await Controller.ModelAddGuidPatternAsync(guidPattern);
        }

        protected async void OnChecked_FavoritesFilterButton(object sender, RoutedEventArgs e)
        {
            // Toggles made while the view is initialising set up its state and do not change the
            // model's filter.
            if (Initializing)
            {
                return;
            }

            await Controller.ModelSetFavoritesFilterAsync();
        }

        protected async void OnUnchecked_FavoritesFilterButton(object sender, RoutedEventArgs e)
        {
            if (Initializing)
            {
                return;
            }

            await Controller.ModelResetFavoritesFilterAsync(true);
        }

        /// <summary>
        /// Restarts the lose-activation countdown each time the view loses activation. Outside
        /// standard window mode the model is also asked to hide its views.
        /// </summary>
        private async void OnDeactivated_View()
        {
            UpdateShortcutHelpStates();

            AnimateToInactiveColor();
            AnimateLogoColors(false, DeactivationAnimationDuration);

            _stopwatch.Reset();
            _stopwatch.Start();

            if (!StandardWindowModeFlag)
            {
                await Controller.ModelHideViewsAsync();
            }
        }

        private async void OnKeyDown_View(object sender, KeyEventArgs e)
        {
            try
            {
                HideShortcutHelp(e);
                // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
                // this makes Alt combinations match the same cases.
                Key keyPressed = e.Key == Key.System ? e.SystemKey : e.Key;

                switch (keyPressed)
                {
                    case Key.Left:
                    case Key.Up:
                    case Key.Y:
                    case Key.Z:
                        await Controller.ModelGoToPreviousPageAsync();
                        break;

                    case Key.Right:
                    case Key.Down: // N.B. : ComboBox
                    case Key.X:
                        await Controller.ModelGoToNextPageAsync();
                        break;

                    // Escape works in two stages. The first press clears a non-blank filter and
                    // moves focus back to the list, and the next press hides or deactivates the
                    // views.
                    case Key.Escape:

                        if (!String.IsNullOrWhiteSpace(TextFilterTextBoxProxy.Text))
                        {
                            await Controller.ModelResetTextFilterAsync(true);
                            SetFocusOnCurrentPageListView();
                        }
                        else
                        {
                            await Controller.ModelHideOrDeactivateViewsAsync();
                        }

                        break;

                    case Key.Delete:
                        DeleteSelectedClip();
                        break;

                    default:
                        // Ctrl plus a digit pressed while the filter box has focus goes to the
                        // history list, so its numeric shortcuts still work while typing. This
                        // check uses e.Key rather than keyPressed.
                        if (TextFilterTextBoxProxy.IsKeyboardFocused &&
                            e.KeyboardDevice.Modifiers == ModifierKeys.Control &&
                            KeyboardHook.KeyIsNumeric(e.Key))
                        {
                            HistoryListViewProxy.OnKeyDownEx(e, this);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.DebugEx(nameof(OnKeyDown_View));
            }
            finally
            {
                // HideShortcutHelp runs again here, so the help is hidden even if a branch threw
                // or awaited.
                HideShortcutHelp(e);
            }
        }

        public async Task DisplayCurrentPageAsync(
            ICurrentClipWrapperCollection<IClip> clips,
            IReversedQueue<IClip> reversedHistory,
            Int32 historyTotalCount,
            SortableCollection<IClip> reversedFavorites,
            Int32 favoritesTotalCount,
            SortableCollection<ITimestampPattern> timestampPatterns,
            SortableCollection<IGuidPattern> guidPatterns)
        {
            // The current clip is always shown first. After that, only the argument that matches
            // CurrentPage is used and the others are ignored. An unknown page shows only the
            // current clip.
            await DisplayCurrentClipAsync(clips);

            switch (CurrentPage)
            {
                case DorsaTiaPage.History:
                    await DisplayHistoryAsync(reversedHistory, historyTotalCount);
                    break;
                case DorsaTiaPage.Favorites:
                    await DisplayFavoritesAsync(reversedFavorites, favoritesTotalCount);
                    break;
                case DorsaTiaPage.Timestamps:
                    await DisplayTimestampPatternsAsync(timestampPatterns);
                    break;
                case DorsaTiaPage.Guids:
                    await DisplayGuidPatternsAsync(guidPatterns);
                    break;
                default:
                    break;
            }
        }

        private async void OnClick_RefreshTimestampsButton(object sender, RoutedEventArgs e)
        {
            await Controller.ModelReadFromClipboardAndFireAsync(true);
        }
    }
}
