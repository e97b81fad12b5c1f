/*
 * Handles the window side of the main view and passes user actions on to Controller. Window events
 * capture the native handle and extended styles, run the color animations, reset the bring-to-top
 * counter, keep focus on the current list and copy the position into the settings. Checkbox and
 * expander handlers forward user changes to the controller unless an Ignore flag is set. The Apply
 * methods set those flags while they push model state back into the same controls, so a change
 * made by the view is not echoed back. Command handlers take their target item from the command
 * parameter or the list's selection and then await the matching controller call. The public
 * methods let the controller show pages, set the window mode, show messages and ask for deletion
 * confirmation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.UI.Common.Dialogs;
using DorsaTia.Win.Common.Native;
using WinForms = System.Windows.Forms;

namespace DorsaTia.UI.Common
{
    public abstract partial class DorsaTiaView : Window
    {
        private const string ClipListView_History_Name = "HistoryListView";

        private ShortcutButton shortcutCtrlCtrlCtrlButton, shortcutEscButton, shortcutCtrlDButton, shortcutCtrlCButton,
            shortcutLeftRightButton, shortcutUpDownButton, shortcutCtrlVButton, shortcutEnterButton, shortcutCtrlNumButton,
            shortcutAnyNumberButton, shortcutDelButton, shortcutAnyLetterButton;
        private TextBox shortcutCtrlCtrlCtrlDescription, shortcutEscDescription, shortcutCtrlDDescription, shortcutCtrlCDescription,
            shortcutLeftRightDescription, shortcutCtrlVDescription, shortcutEnterDescription, shortcutAnyNumberDescription,
            shortcutDelDescription, shortcutAnyLetterDescription;
        private Grid shortcutEsc, shortcutCtrlD, shortcutCtrlC, shortcutLeftRight, shortcutUpDown, shortcutCtrlV, shortcutEnter,
            shortcutCtrlNum, shortcutAnyNumber, shortcutDel, shortcutAnyLetter;
        private Image shortcutCtrlCMouse;

        /// <summary>
        /// Set to true at the end of initializeXmlElements, once the styles and context menus have
        /// been loaded.
        /// </summary>
        private bool isXmlInitialized;

        /// <summary>
        /// The help expansion state that was last animated, so that ApplyShortcutsHelpExpanded
        /// animates only when the state actually changes.
        /// </summary>
        private bool _shortcutsHelpShown;

        /// <summary>
        /// Set by CloseView; only then does OnClosing let the window close.
        /// </summary>
        protected bool Shutdown { get; set; }

        /// <summary>
        /// Raised by the options button; the hosting program shows its settings.
        /// </summary>
        public event EventHandler OptionsRequested;

        #region Window

        protected override void OnSourceInitialized(EventArgs e)
        {
            // base raises SourceInitialized, so handlers such as the one added by
            // SetInactiveAppearance run before the handle and the styles below are stored.
            base.OnSourceInitialized(e);
            SetWindowHandle(new WindowInteropHelper(this).Handle);
            // The extended style as it is now becomes the normal style; the click-through variant
            // adds WS_EX_TRANSPARENT and WS_EX_LAYERED, which let mouse input pass through to the
            // windows beneath.
            NoClickThroughStyle = NativeMethods.GetWindowLong32(WindowHandle, NativeConstants.GWL_EXSTYLE);
            ClickThroughStyle = NoClickThroughStyle | NativeConstants.WS_EX_TRANSPARENT | NativeConstants.WS_EX_LAYERED;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Relays the window's Closed event as ViewClosed; with no subscriber nothing happens.
            ViewClosed?.Invoke(this, e);
        }

        private void OnWindowActivated(object sender, EventArgs e)
        {
            // Each activation runs the active-color and logo animations and then recomputes which
            // shortcut help rows are enabled for the current page and focus.
            AnimateToActiveColor();
            AnimateLogoColors(true, ActivationAnimationDuration);
            UpdateShortcutHelpStates();
        }

        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            // Resetting the count lets the next unforced makeTopImpl call reach the native MakeTop
            // again.
            SetAsTopCount = 0;
            OnDeactivated_View();
        }

        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            // The list gets focus only when the window is restored or maximized, not when it is
            // minimized.
            if (WindowState != WindowState.Minimized)
            {
                SetFocusOnCurrentPageListView();
            }
        }

        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            // Controller can still be null, and moves made before it is assigned are not recorded
            // in the settings.
            if (Controller != null)
            {
                Controller.DorsaTiaSettings.Left = Left;
                Controller.DorsaTiaSettings.Top = Top;
            }
        }

        private void InitializeViewState()
        {
            // Manual placement makes WPF use the Left and Top values below instead of choosing its
            // own startup position.
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = DefaultLeft;
            Top = DefaultTop;
            Width = DefaultWidth;
            Height = DefaultHeight;
        }

        /// <summary>
        /// The derived view's controls exist only after its InitializeComponent, so the inactive
        /// look is applied when the window gets its handle, just before the first activation.
        /// </summary>
        private void SetInactiveAppearance()
        {
            SourceInitialized += (s, e) =>
            {
                AnimateToInactiveColor();
                AnimateLogoColors(false, 0);
            };
        }

        private void AdjustWindowStateForActivation()
        {
            // Only a minimized window changes state here; a maximized window stays maximized.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
        }

        private void TryToActivate()
        {
            // Activate returns false when the window could not be activated; the native foreground
            // call with the stored handle is then tried instead.
            if (!Activate())
            {
                NativeMethods.SetForegroundWindow32(WindowHandle);
            }
        }

        /// <summary>
        /// force must hold a boxed bool; any other value, null included, makes the cast below
        /// throw.
        /// </summary>
        private void makeTopImpl(object force)
        {
            // Like the gadget view: unforced requests reach the native call once until the count
            // is reset.
            if (!(bool)force && ++SetAsTopCount > 1)
            {
                // Reached from the second unforced call onward: the first call raises
                // SetAsTopCount to 1 and goes on to MakeTop, the next raises it to 2 and stops
                // here. A forced call never touches the count, because && skips the increment.
                return;
            }
            NativeMethods.MakeTop(WindowHandle);
        }

        #endregion

        #region Display

        protected Color GetPageColor(DorsaTiaPage page)
        {
            // Favorites, Timestamps and Guids have their own proxies; every other page, History
            // included, falls back to the history color.
            DiffuseMaterial material = page == DorsaTiaPage.Favorites ? FavoritesColorProxy
                : page == DorsaTiaPage.Timestamps ? TimestampsColorProxy
                : page == DorsaTiaPage.Guids ? GuidsColorProxy : HistoryColorProxy;
            // The direct cast requires the material's brush to be a SolidColorBrush.
            return ((SolidColorBrush)material.Brush).Color;
        }

        protected void ShowPopup(FrameworkElement target, Popup popup)
        {
            popup.PlacementTarget = target;
            popup.Placement = PlacementMode.Bottom;
            // With StaysOpen false, the popup closes on the next click outside it; target and
            // placement are set before IsOpen, so the popup opens under the target.
            popup.StaysOpen = false;
            popup.IsOpen = true;
        }

        private void AdjustSwitcherButtons(DorsaTiaPage page)
        {
            // The flag stays true for the whole loop, so every IsChecked change made here can be
            // told apart from a user click.
            AdjustingSwitcherButtons = true;
            for (int i = 0; i < PageSwitcherButtonsProxy.Count; i++)
            {
                // Button indexes must match the page enum values: if (int)page is 2, button 2 is
                // checked and disabled and every other button is unchecked and enabled. If no
                // index matches, CurrentPageSwitcherButton keeps its previous value.
                bool current = i == (int)page;
                PageSwitcherButtonsProxy[i].IsChecked = current;
                PageSwitcherButtonsProxy[i].IsEnabled = !current;
                if (current)
                {
                    CurrentPageSwitcherButton = PageSwitcherButtonsProxy[i];
                }
            }
            AdjustingSwitcherButtons = false;
        }

        private void FadePanel(UIElement panel, double opacity)
        {
            // Without a From value the animation starts at the current, possibly still animating,
            // opacity, so a new fade takes over a running one without a jump.
            panel.BeginAnimation(OpacityProperty, new DoubleAnimation(opacity, TimeSpan.FromMilliseconds(PageAnimationDuration)));
        }

        /// <summary>
        /// Greys out the help rows of shortcuts that do nothing in the current state.
        /// </summary>
        protected void UpdateShortcutHelpStates()
        {
            // The letter and number rows need a clip page and no keyboard focus in the filter box,
            // while Ctrl+number needs only a clip page. For example, on the Guids page with the
            // list focused, Del, Left/Right and Ctrl+C (when neither Ctrl nor Shift is held) stay
            // enabled.
            bool clipsPage = IsDisplayingHistory() || CurrentPage == DorsaTiaPage.Favorites;
            bool typing = TextFilterTextBoxProxy.IsKeyboardFocused;
            ShortcutAnyLetterProxy.IsEnabled = clipsPage && !typing;
            ShortcutAnyNumberProxy.IsEnabled = clipsPage && !typing;
            ShortcutCtrlNumProxy.IsEnabled = clipsPage;
            ShortcutDelProxy.IsEnabled = !typing;
            ShortcutLeftRightProxy.IsEnabled = !typing;
            ShortcutCtrlCProxy.IsEnabled = !CtrlHoldDown && !ShiftHoldDown;
        }

        /// <summary>
        /// Loads the item styles, templates and context menus from ListViewStyles.
        /// </summary>
        private void initializeXmlElements()
        {
            // The resource dictionary's InitializeComponent has to run before the lookups can find
            // anything. A missing key yields null through the casts, and a resource of another
            // type throws.
            var styles = new global::DorsaTia.UI.Common.Resources.ListViewStyles();
            styles.InitializeComponent();
            ClipListViewItemStyle = (Style)styles["ClipListViewItemStyle"];
            ClipFilteredListViewItemStyle = (Style)styles["ClipFilteredListViewItemStyle"];
            CurrentClipListViewItemStyle = (Style)styles["CurrentClipListViewItemStyle"];
            CurrentClipListViewItemTemplate = (DataTemplate)styles["CurrentClipListViewItemTemplate"];
            _clipListViewContextMenu = (ContextMenu)styles["CurrentClipContextMenu"];
            // History and favorites read the same ClipContextMenu key, and the timestamp and GUID
            // lists read the same PatternContextMenu key.
            _historyListViewContextMenu = (ContextMenu)styles["ClipContextMenu"];
            _favoritesListViewContextMenu = (ContextMenu)styles["ClipContextMenu"];
            _timestampsListViewContextMenu = (ContextMenu)styles["PatternContextMenu"];
            _guidsListViewContextMenu = (ContextMenu)styles["PatternContextMenu"];
            isXmlInitialized = true;
        }

        protected void SetFocusOnCurrentPageListView()
        {
            // Does nothing when the current page has no list view.
            getCurrentPageListView()?.Focus();
        }

        /// <summary>
        /// Setting Handled cancels the opening, so the menu also stays closed while there is no
        /// current clip.
        /// </summary>
        private void onCurrentClipboardContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Meta clips (empty, unsupported, too large ...) offer no actions.
            e.Handled = _currentClip == null || _currentClip.IsMetaClip;
        }

        private void onHistoryContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The menu appears only with a selection, because its commands fall back to the
            // selected item when no parameter is given.
            e.Handled = HistoryListViewProxy.SelectedItem == null;
        }

        private string getHeaderText(DorsaTiaPage page, IEnumerable<IClip> clips, int unfilteredCount)
        {
            int count = clips.Count();
            // Shows just the count when nothing is filtered out, otherwise "shown / total" in the
            // current culture: 12 visible clips out of 40 give "12 / 40". Count() enumerates clips
            // once.
            return count == unfilteredCount
                ? count.ToString(CultureInfo.CurrentCulture)
                : string.Format(CultureInfo.CurrentCulture, "{0} / {1}", count, unfilteredCount);
        }

        /// <summary>
        /// Runs on every generator status change. The index is applied only once containers exist
        /// and only while it is in range, so _lastSubIndex 5 with 3 favorites leaves the selection
        /// unchanged.
        /// </summary>
        private void onFavoritesItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // The selection made visible last is restored once the items are regenerated.
            if (FavoritesListViewProxy.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated
                && _lastSubIndex < FavoritesListViewProxy.Items.Count)
            {
                FavoritesListViewProxy.SelectedIndex = _lastSubIndex;
            }
        }

        private void onTimestampPatternsItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            selectFirstItem(TimestampPatternsListViewProxy);
        }

        private void onGuidPatternsItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            selectFirstItem(GuidPatternsListViewProxy);
        }

        /// <summary>
        /// Pattern lists start with their first pattern selected, so Enter and the context menu act on it.
        /// </summary>
        private static void selectFirstItem(ClipListView listView)
        {
            // All three conditions must hold, so an existing selection is never overwritten by
            // later status changes, and an empty list is skipped.
            if (listView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated
                && listView.SelectedIndex < 0 && listView.Items.Count > 0)
            {
                listView.SelectedIndex = 0;
            }
        }

        private void setFilterTextToTextBox(string text, bool silently)
        {
            // SetSilently is true only during the Text assignment, so a TextChanged handler raised
            // synchronously by that assignment sees the flag. null becomes empty text, and the
            // caret is moved to the end.
            SetSilently = silently;
            TextFilterTextBoxProxy.Text = text ?? string.Empty;
            TextFilterTextBoxProxy.CaretIndex = TextFilterTextBoxProxy.Text.Length;
            SetSilently = false;
        }

        private void setCtrl(bool down)
        {
            CtrlHoldDown = down;
        }

        private void setShift(bool down)
        {
            ShiftHoldDown = down;
        }

        private void HideShortcutHelp(KeyEventArgs e)
        {
            // Collapsing goes through the controller, the same call the expander's Unchecked
            // handler makes; when the help is already collapsed, nothing happens.
            if (ShortcutsHelpExpanderProxy.IsExpanded)
            {
                Controller.ModelSetShortcutsHelpExpanded(false);
            }
        }

        private ImageSource GetClipTypeFilterImage(ClipType clipType, bool pressed)
        {
            // The type name drawn as text; the pressed image is highlighted.
            Brush brush = pressed ? SystemColors.HighlightBrush : Brushes.Black;
            // The text is laid out at 12 device-independent units in the window's font and turned
            // into geometry; the geometry is filled with the brush and has no pen.
            var text = new FormattedText(clipType.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), 12, brush);
            return new DrawingImage(new GeometryDrawing(brush, null, text.BuildGeometry(new Point())));
        }

        private void ClearClipTypeFilterDisplay(bool silently)
        {
            // DisplayClipTypeFilterAsync does all its work before it returns an already completed
            // task, so not awaiting it here loses nothing.
            DisplayClipTypeFilterAsync(ClipType.All);
        }

        private void ClearTextFilterDisplay(bool silently)
        {
            setFilterTextToTextBox(string.Empty, silently);
        }

        #endregion

        #region Reading the GUI

        private Task ApplyTextFilterAsync(string textFilter, bool displayingHistory)
        {
            // The second argument is true whenever the filter is null or empty: clearing the box
            // sends ("", true), and typing "ab" sends ("ab", false).
            return ExecuteTextFilterAsync(textFilter, string.IsNullOrEmpty(textFilter));
        }

        private bool IsDisplayingHistory()
        {
            return CurrentPage == DorsaTiaPage.History;
        }

        private IClip GetCurrentClipFromCurrentPageListView()
        {
            // Null when the page has no list view, nothing is selected, or the selection is not an
            // IClip.
            return getCurrentPageListView()?.SelectedItem as IClip;
        }

        private IClip GetLastCopiedClip()
        {
            return _currentClip;
        }

        private IGuidPattern GetLastCopiedGuid()
        {
            // The selected pattern in the GUID list, or null when nothing is selected.
            return GuidPatternsListViewProxy.SelectedItem as IGuidPattern;
        }

        private ITimestampPattern GetLastCopiedTimestamp()
        {
            return TimestampPatternsListViewProxy.SelectedItem as ITimestampPattern;
        }

        /// <summary>
        /// The pattern at the top of the timestamp list, or null when there is none.
        /// </summary>
        private ITimestampPattern GetTimestampForObsoleteClips()
        {
            // Items follows the list's view, so any sorting or filtering applied to it decides
            // which pattern comes first.
            return TimestampPatternsListViewProxy.Items.OfType<ITimestampPattern>().FirstOrDefault();
        }

        /// <summary>
        /// Asks for a new timestamp pattern; null when cancelled.
        /// </summary>
        private ITimestampPattern GetTimestampPatternFromGUI()
        {
            // The modal WinForms dialog blocks until it is closed. The pattern is read before
            // using disposes the form, and any result other than OK gives null.
            using (var form = new EditTimestampPatternForm(null))
            {
                return form.ShowDialog() == WinForms.DialogResult.OK ? form.TimestampPattern : null;
            }
        }

        private IGuidPattern GetGuidPatternFromGUI()
        {
            using (var form = new EditGuidPatternForm(null))
            {
                // Works like the timestamp dialog: OK returns the edited pattern, any other result
                // returns null.
                return form.ShowDialog() == WinForms.DialogResult.OK ? form.GuidPattern : null;
            }
        }

        private void DeleteSelectedClip()
        {
            // The routed command is raised with the current list as target and a null parameter,
            // so a handler using CommandItem acts on the list's selected item.
            Commands.ClipShouldBeDeleted.Execute(null, getCurrentPageListView());
        }

        /// <summary>
        /// The item a command was run for: its parameter, otherwise the list's selected item.
        /// </summary>
        private static T CommandItem<T>(object sender, ExecutedRoutedEventArgs e) where T : class
        {
            // When Parameter is null, sender must be a ListView or the cast throws; an item that
            // is not a T gives null. A clip passed as parameter, for example from a menu, takes
            // precedence over the selection.
            return (e.Parameter ?? ((ListView)sender).SelectedItem) as T;
        }

        private bool ConfirmDeletion(int count)
        {
            // The box is owned by this window and reads, for example, "Delete 3?"; only Yes
            // returns true.
            return MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, "Delete {0}?", count), Title,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        #endregion

        #region MVC

        public Task ShowViewAsync(DorsaTiaPage page)
        {
            return ShowAndSwitchToPageAsync(page);
        }

        public Task BringToFrontAsync(DorsaTiaPage page)
        {
            // A minimized window is restored before the page is shown.
            AdjustWindowStateForActivation();
            return ShowViewAsync(page);
        }

        /// <summary>
        /// An active view is hidden or deactivated; an inactive one is shown on the page.
        /// </summary>
        public Task ToggleDeactivateAsync(DorsaTiaPage page)
        {
            // IsActive is read at the moment of the call, and Controller must already be set for
            // the hide path.
            return IsActive ? Controller.ModelHideOrDeactivateViewsAsync() : BringToFrontAsync(page);
        }

        public Task DisplayClipTypeFilterAsync(ClipType clipType)
        {
            // The type is stored and both button images are rebuilt synchronously; the returned
            // task is already complete.
            _currentClipType = clipType;
            ClipTypeFilterProxy.ImageSourceNormal = GetClipTypeFilterImage(clipType, false);
            ClipTypeFilterProxy.ImageSourcePressed = GetClipTypeFilterImage(clipType, true);
            return Task.FromResult(false);
        }

        public void ApplyWindowMode(bool standardWindowMode)
        {
            StandardWindowModeFlag = standardWindowMode;
            ShowInTaskbar = standardWindowMode;
            // The flag is set around the IsChecked change, so WindowMode_Checked and
            // WindowMode_Unchecked do not send the value straight back to the controller.
            IgnoreWindowModeCheckBoxEvents = true;
            WindowModeCheckBoxProxy.IsChecked = standardWindowMode;
            IgnoreWindowModeCheckBoxEvents = false;
        }

        public void ApplyShortcutsHelpExpanded(bool expanded)
        {
            IgnoreShortcutsHelpExpanderEvents = true;
            ShortcutsHelpExpanderProxy.IsExpanded = expanded;
            IgnoreShortcutsHelpExpanderEvents = false;
            // The animation runs only on a real change: calling this twice with true animates
            // once.
            if (_shortcutsHelpShown != expanded)
            {
                _shortcutsHelpShown = expanded;
                AnimateShortcutsHelp(expanded);
            }
        }

        /// <summary>
        /// Messages go to the claim line under the logo, the long text as its tooltip.
        /// </summary>
        public void NotifyMessage(string messageShort, string messageLong)
        {
            DorsaTiaLogoClaimProxy.Text = messageShort;
            DorsaTiaLogoClaimProxy.ToolTip = messageLong;
        }

        public void DisplayRandomUsage(string numericValue, string messageShort, string messageLong)
        {
            // A space joins the number and the short text, so ("42", "clips", ...) shows "42
            // clips".
            NotifyMessage(numericValue + " " + messageShort, messageLong);
        }

        public Task DisplayTimeSavedAsync(string timeSaved)
        {
            // The same text serves as both the claim line and its tooltip.
            NotifyMessage(timeSaved, timeSaved);
            return Task.FromResult(false);
        }

        public Task DisplayLimitationAsync(string message)
        {
            DorsaTiaDialog.ShowDialog(Title, message);
            return Task.FromResult(false);
        }

        /// <summary>
        /// Edits the clip's description.
        /// </summary>
        public Task ShowEditClipFormAsync(IClip clip)
        {
            // A null description gives a null initial text. Only OK replaces the description,
            // using the form's first value.
            using (var form = new TextFieldsForm("Description", clip.Description?.ToString()))
            {
                if (form.ShowDialog() == WinForms.DialogResult.OK)
                {
                    clip.Description = new StringDorsaTia(form.Values[0]);
                }
            }
            return Task.FromResult(false);
        }

        public bool UserConfirmedDeletionOfHistoryClips(ICollection<IClip> clips, bool filtered)
        {
            // Each confirmation prompts with the collection's Count, so an empty collection still
            // asks "Delete 0?".
            return ConfirmDeletion(clips.Count);
        }

        public bool UserConfirmedDeletionOfFavorites(ICollection<IClip> favorites)
        {
            return ConfirmDeletion(favorites.Count);
        }

        public bool UserConfirmedDeletionOfTimestampPatterns(ICollection<ITimestampPattern> timestampPatterns)
        {
            return ConfirmDeletion(timestampPatterns.Count);
        }

        public bool UserConfirmedDeletionOfGuidPatterns(ICollection<IGuidPattern> guidPatterns)
        {
            return ConfirmDeletion(guidPatterns.Count);
        }

        #endregion

        #region XAML handlers

        protected void StayOnTop_Checked(object sender, RoutedEventArgs e)
        {
            // Changes made while IgnoreStayOnTopCheckBoxEvents is set are not forwarded, so only
            // user clicks reach the controller.
            if (!IgnoreStayOnTopCheckBoxEvents)
            {
                Controller.ModelSetStayOnTop(true);
            }
        }

        protected void StayOnTop_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IgnoreStayOnTopCheckBoxEvents)
            {
                Controller.ModelSetStayOnTop(false);
            }
        }

        protected void WindowMode_Checked(object sender, RoutedEventArgs e)
        {
            // ApplyWindowMode sets the flag during its own IsChecked change, so only user clicks
            // reach the controller here.
            if (!IgnoreWindowModeCheckBoxEvents)
            {
                Controller.ModelSetWindowMode(true);
            }
        }

        protected void WindowMode_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IgnoreWindowModeCheckBoxEvents)
            {
                Controller.ModelSetWindowMode(false);
            }
        }

        protected void ShortcutsHelpExpanded_Checked(object sender, RoutedEventArgs e)
        {
            // ApplyShortcutsHelpExpanded sets the flag while it expands or collapses the expander
            // itself, so only user toggles are forwarded.
            if (!IgnoreShortcutsHelpExpanderEvents)
            {
                Controller.ModelSetShortcutsHelpExpanded(true);
            }
        }

        protected void ShortcutsHelpExpanded_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IgnoreShortcutsHelpExpanderEvents)
            {
                Controller.ModelSetShortcutsHelpExpanded(false);
            }
        }

        protected void WindowClose_Btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected void WindowMinimize_Btn_Click(object sender, RoutedEventArgs e)
        {
            Controller.ModelMinimizeViews();
        }

        protected void Options_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Options are not handled in the view: OptionsRequested subscribers receive the
            // request, and with none the click does nothing.
            OptionsRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void OnMoveFocusToListView(object sender, RoutedEventArgs e)
        {
            SetFocusOnCurrentPageListView();
        }

        protected void OnMoveFocusToTextFilter(object sender, RoutedEventArgs e)
        {
            TextFilterTextBoxProxy.Focus();
        }

        protected async void ClearHistory_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Event handlers have to be async void to await. An exception from the awaited call is
            // raised on the dispatcher instead of being returned to a caller.
            await Controller.ModelClearHistoryAsync();
        }

        protected async void ClearFavorites_Btn_Click(object sender, RoutedEventArgs e)
        {
            await Controller.ModelClearFavoritesAsync();
        }

        #endregion

        #region Command handlers

        protected async void CurrentClipShouldBeCurrentClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Every clip command here resolves its item through CommandItem, so a command
            // parameter takes precedence over the list selection, and tags the action with
            // CurrentClipboardSource.AnyButton.
            await Controller.ModelWriteToClipboardAsync(CommandItem<IClip>(sender, e), CurrentClipboardSource.AnyButton);
        }

        protected async void CurrentClipboardShouldBePasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelPasteCurrentClipboardAsync();
        }

        protected async void CurrentClipboardShouldBeDeleted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelClearCurrentClipAsync();
        }

        protected async void CurrentClipboardEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelEditCurrentClipAsync(CommandItem<IClip>(sender, e));
        }

        protected async void CurrentClipboardIsFavoriteToggled_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelToggleFavoriteClipAsync(CommandItem<IClip>(sender, e));
        }

        protected async void HistoryClipShouldBePasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelPasteClipAsync(CommandItem<IClip>(sender, e), CurrentClipboardSource.AnyButton);
        }

        protected async void HistoryClipShouldBeCurrentClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelWriteToClipboardAsync(CommandItem<IClip>(sender, e), CurrentClipboardSource.AnyButton);
        }

        protected async void HistoryClipShouldBeCurrentClipboardAndPasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelWriteToClipboardAndPasteItAsync(CommandItem<IClip>(sender, e), CurrentClipboardSource.AnyButton);
        }

        protected async void HistoryClipShouldBeDeleted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The controller takes a list, so the single item is wrapped; a null item becomes a
            // one-element list that holds null.
            await Controller.ModelDeleteHistoryClipsAsync(new List<IClip> { CommandItem<IClip>(sender, e) });
        }

        protected async void HistoryClipEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelEditHistoryClipAsync(CommandItem<IClip>(sender, e));
        }

        protected async void HistoryClipIsFavoriteToggled_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelToggleFavoriteClipAsync(CommandItem<IClip>(sender, e));
        }

        protected async void HistoryClipPinToggled_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelTogglePinAsync(CommandItem<IClip>(sender, e));
        }

        protected async void FavoriteClipShouldBeCurrentClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelWriteToClipboardAsync(CommandItem<IClip>(sender, e), CurrentClipboardSource.AnyButton);
        }

        protected async void FavoriteShouldBePasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelPasteClipAsync(CommandItem<IClip>(sender, e), CurrentClipboardSource.AnyButton);
        }

        protected async void FavoriteShouldBeCurrentClipboardAndPasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelWriteToClipboardAndPasteItAsync(CommandItem<IClip>(sender, e), CurrentClipboardSource.AnyButton);
        }

        protected void FavoriteShouldBeDeleted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // This handler calls a synchronous controller method, so nothing is awaited.
            Controller.ModelDeleteFavoriteClips(new List<IClip> { CommandItem<IClip>(sender, e) });
        }

        protected async void FavoriteClipEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelEditFavoriteClipAsync(CommandItem<IClip>(sender, e));
        }

        protected async void FavoriteClipIsFavoriteToggled_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelToggleFavoriteClipAsync(CommandItem<IClip>(sender, e));
        }

        protected async void TimestampShouldBeCurrentClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelTimestampShouldBeCurrentClipboardAsync(CommandItem<ITimestampPattern>(sender, e));
        }

        protected async void TimestampShouldBePasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelTimestampShouldBePastedAsync(CommandItem<ITimestampPattern>(sender, e));
        }

        protected async void TimestampShouldBeCurrentClipboardAndPasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelTimestampShouldBeCurrentClipboardAndPastedAsync(CommandItem<ITimestampPattern>(sender, e));
        }

        protected void TimestampPatternShouldBeDeleted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Timestamp pattern deletion is also synchronous; the single pattern is wrapped in a
            // list, as for clips.
            Controller.ModelDeleteTimestampPatterns(new List<ITimestampPattern> { CommandItem<ITimestampPattern>(sender, e) });
        }

        protected async void GuidShouldBeCurrentClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelGuidShouldBeCurrentClipboardAsync(CommandItem<IGuidPattern>(sender, e));
        }

        protected async void GuidShouldBePasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelGuidShouldBePastedAsync(CommandItem<IGuidPattern>(sender, e));
        }

        protected async void GuidShouldBeCurrentClipboardAndPasted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await Controller.ModelGuidShouldBeCurrentClipboardAndPastedAsync(CommandItem<IGuidPattern>(sender, e));
        }

        protected async void GuidPatternShouldBeDeleted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // GUID pattern deletion, unlike timestamp pattern deletion, is asynchronous and
            // awaited.
            await Controller.ModelDeleteGuidPatternsAsync(new List<IGuidPattern> { CommandItem<IGuidPattern>(sender, e) });
        }

        #endregion
    }
}
