using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Interop;
using DorsaTia.Logic;
using DorsaTia.Logic.ControlsBase;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Exceptions;
using WLogic = DorsaTia.Logic;
using WCommon = DorsaTia.UI.Common;
using DorsaTia.Logic.MVC;
using System.Collections;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.UI.Wpf2D
{
    /// <summary>
    /// Interaktionslogik für DorsaTia2DView.xaml
    /// </summary>
    public partial class DorsaTia2DView : WCommon.DorsaTiaView, IDorsaTiaView
    {
        public const int GapBetweenPages = 40;

        private const int WM_WINDOWPOSCHANGED = 0x0047;

        private readonly Color historyPageBorder;
        private readonly Color favoritesPageBorder;
        private readonly Color timestampPatternsPageBorder;
        private readonly Color guidPatternsPageBorder;
        private readonly Color tabHeadingColor;
        private readonly Color selectedTabHeadingColor;

        public DorsaTia2DView()
            : base()
        {
            InitializeComponent();

            // init proxies for DorsaTia base class
            CurrentClipboardContainerProxy = this.CurrentClipboardListView;
            HistoryListViewProxy = this.HistoryListView;
            FavoritesListViewProxy = this.FavoritesListView;
            TimestampPatternsListViewProxy = this.TimestampsListView;
            GuidPatternsListViewProxy = this.GuidsListView;

            // UI elements
            StayOnTopCheckBoxProxy = this.StayOnTopCheckBox;
            WindowModeCheckBoxProxy = this.WindowModeCheckBox;
            WindowMinimizeButtonProxy = this.MinimizeButton;
            WindowCloseButtonProxy = this.CloseButton;
            ShortcutsHelpExpanderProxy = ShortcutsHelpExpander;

            // This checkbox is created in code and is never placed in the visual tree, so it only
            // holds state for the base class.
            ClipboardAutoMonitoringCheckBoxProxy = new CheckBox();

            // History page controls
            HistoryRecordingButtonProxy = new WCommon.CustomControls.ImageToggleButton();
            HistoryColorProxy = new DiffuseMaterial(Resources["History_Brush"] as Brush);

            // Favorites page controls
            FavoritesColorProxy = new DiffuseMaterial(Resources["Favorites_Brush"] as Brush);

            // Timestamp patterns page controls
            TimestampsColorProxy = new DiffuseMaterial(Resources["Timestamps_Brush"] as Brush);

            // Guid patterns page controls
            GuidsColorProxy = new DiffuseMaterial(Resources["GuidPatterns_Brush"] as Brush);

            // Filter area controls
            this.FilterAreaDefaultBackgroundBrush = this.FilterPanelBorder.Background;
            FilterPanelProxy = FilterPanel;
            FilterPanelBorderProxy = FilterPanelBorder;
            TextFilterTextBoxProxy = this.TextFilterBox;
            FavoritesFilterToggleButtonProxy = this.FavoritesFilterButton;
            TimeFilterImageButtonProxy = this.TimeFilterButton;
            TimeFilterPopupSliderProxy = this.TimeFilterSlider;

            // Page section headers
            HistoryHeaderProxy = this.HistoryHeader;
            FavoritesHeaderProxy = this.FavoritesHeader;
            TimestampsHeaderProxy = this.TimestampsHeader;
            GuidsHeaderProxy = this.GuidsHeader;

            // ClipType filter popup
            TypeFilterPopupProxy = this.TypeFilterPopup;
            ClipTypeFilterProxy = this.ClipTypeFilterButton;

            // DorsaTia logo claim collapsible
            DorsaTiaLogoClaimProxy = this.ClaimTextBlock;

            // Shortcut introduction collapsible control
            ShortcutCtrlButtonProxy = CtrlShortcutButton;
            ShortcutCtrlDescriptionProxy = CtrlShortcutDescription;

            ShortcutCtrlCtrlProxy = CtrlCtrlGrid;
            ShortcutCtrlCtrlButtonProxy = CtrlCtrlButton;
            ShortcutCtrlCtrlDescriptionProxy = CtrlCtrlDescription;

            ShortcutCtrlCtrlCtrlProxy = CtrlCtrlCtrlGrid;
            ShortcutCtrlCtrlCtrlButtonProxy = CtrlCtrlCtrlButton;
            ShortcutCtrlCtrlCtrlDescriptionProxy = CtrlCtrlCtrlDescription;

            ShortcutEscProxy = EscGrid;
            ShortcutEscDescriptionProxy = EscDescription;
            ShortcutEscButtonProxy = EscButton;

            ShortcutCtrlDProxy = CtrlDGrid;
            ShortcutCtrlDButtonProxy = CtrlDButton;
            ShortcutCtrlDDescriptionProxy = CtrlDDescription;

            ShortcutCtrlCProxy = CtrlCGrid;
            ShortcutCtrlCMouseProxy = CtrlCMouseImage;
            ShortcutCtrlCButtonProxy = CtrlCButton;
            ShortcutCtrlCDescriptionProxy = CtrlCDescription;

            ShortcutLeftRightProxy = LeftRightGrid;
            ShortcutLeftRightButtonProxy = LeftRightButton;
            ShortcutLeftRightDescriptionProxy = LeftRightDescription;

            ShortcutUpDownProxy = UpDownGrid;
            ShortcutUpDownButtonProxy = UpDownButton;

            ShortcutCtrlVProxy = CtrlVGrid;
            ShortcutCtrlVButtonProxy = CtrlVButton;
            ShortcutCtrlVDescriptionProxy = CtrlVDescription;

            ShortcutEnterProxy = EnterGrid;
            ShortcutEnterButtonProxy = EnterButton;
            ShortcutEnterDescriptionProxy = EnterDescription;

            ShortcutCtrlNumProxy = CtrlNumGrid;
            ShortcutCtrlNumButtonProxy = CtrlNumButton;

            ShortcutAnyNumberProxy = AnyNumberGrid;
            ShortcutAnyNumberButtonProxy = AnyNumberButton;
            ShortcutAnyNumberDescriptionProxy = AnyNumberDescription;

            ShortcutDelProxy = DelGrid;
            ShortcutDelButtonProxy = DelButton;
            ShortcutDelDescriptionProxy = DelDescription;

            ShortcutAnyLetterProxy = AnyLetterGrid;
            ShortcutAnyLetterButtonProxy = AnyLetterButton;
            ShortcutAnyLetterDescriptionProxy = AnyLetterDescription;

            // Any left mouse press on the window that reaches this handler starts a window drag.
            this.MouseLeftButtonDown += (o, e) => { DragMove(); };

            // The cast assumes PageSwitcherGrid holds only SwitcherButton children. Any other
            // element type there throws InvalidCastException here.
            foreach (WCommon.CustomControls.SwitcherButton switcherButton in this.PageSwitcherGrid.Children)
            {
                PageSwitcherButtonsProxy.Add(switcherButton);
            }

            // initially check first switcher button and make it unclickable
            this.HistorySwitcherButton.IsChecked = true;
            this.HistorySwitcherButton.IsEnabled = false;

            // init start colors
            historyPageBorder = GetPageColor(DorsaTiaPage.History);
            favoritesPageBorder = GetPageColor(DorsaTiaPage.Favorites);
            timestampPatternsPageBorder = GetPageColor(DorsaTiaPage.TimestampPatterns);
            guidPatternsPageBorder = GetPageColor(DorsaTiaPage.GuidPatterns);
            // The cast assumes both tab heading resources are SolidColorBrush. Any other brush
            // type gives null, and reading Color then throws.
            selectedTabHeadingColor = (Resources["TabHeading_ActiveBrush"] as SolidColorBrush).Color;
            tabHeadingColor = (Resources["TabHeading_InactiveBrush"] as SolidColorBrush).Color;

            // collect the window border margin
            BorderMargin = WindowBorder.Margin;

            // Initializing is cleared only here. The History switcher handler ignores clicks
            // before this point, which covers the IsChecked set above raising Checked during
            // construction.
            Initializing = false;
        }

        public int TopBarHeight
        {
            // The top bar height comes from the same GridLength resource that sizes the first
            // window row, so both stay in step. With the resource at 24 this returns 24.
            get { return Convert.ToInt32(((GridLength)Resources["Constant_TopBarHeightGridLength"]).Value); }
        }

        #region IDorsaTiaView interface implementation

        /// <summary>
        /// No 2D3D switcher in this UI
        /// </summary>
        /// <param name="visibility"></param>
        public void Set2D3DSwitcherVisibility(bool visibility)
        {
            // nothing to do
        }

        /// <summary>
        /// The multi-paging window is placed into a running Windows Sidebar (Vista) or directly onto the desktop (Win7 and up) as gadget
        /// </summary>
        /// <param name="gadgetWindowHandleArg">Handle to the gadget window</param>
        public void MakeGadgetHosted(IntPtr gadgetWindowHandleArg)
        {
            // GadgetHosted is set before the handle is checked, so it stays true even when the
            // exception below is thrown.
            GadgetHosted = true;

            if (gadgetWindowHandleArg == IntPtr.Zero)
            {
                throw new DorsaTiaException("The multi-paging window should be placed inside a running gadget, but no parent window handle was given.");
            }

            // In gadget mode the window gets a fixed size of 126 by 300.
            Width = 126;
            Height = 300;
            
            GadgetWindowHandle = gadgetWindowHandleArg;

            ShowInTaskbar = false;
        }

        /// <summary>
        /// When switching back to a BaseView, the inner content of this view is arranged to match
        /// the realized current base view page, without any animation effect.
        /// </summary>
        /// <param name="page">The page to switch the view to.</param>
        public override void SwitchToPage(DorsaTiaPage page)
        {
            base.SwitchToPage(page);

            // Only History and Favorites scroll back to the top; the two pattern pages keep their
            // scroll position.
            switch (page)
            {
                case DorsaTiaPage.History:
                    HistoryListView.ScrollViewer.ScrollToTop();
                    break;

                case DorsaTiaPage.Favorites:
                    FavoritesListView.ScrollViewer.ScrollToTop();
                    break;
            }
        }

        /// <summary>
        /// Initiates an animated switch from the current page to the specified page.
        /// </summary>
        /// <param name="page">The target page to animate to.</param>
        public override void AnimateToPage(DorsaTiaPage page)
        {
            AnimateBorderProperty(GetPageColor(page), HeaderBorder, PageAnimationDuration);

            var sb = new Storyboard { AutoReverse = false };

            var doubleAnim = new DoubleAnimation
            {
                Name = "CanvasStrip_DoubleAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, PageAnimationDuration),
                To = (int)page,
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8
            };
            Storyboard.SetTarget(doubleAnim, PageStrip);
            Storyboard.SetTargetProperty(doubleAnim, new PropertyPath(WCommon.CustomControls.CanvasStrip.CurrentFieldNumberProperty));

            // Focus moves to the new page's list only once the slide has finished, so the focus
            // target is the list that ends up in view.
            sb.Completed += (o, e) =>
            {
                SetFocusOnCurrentPageListView();
            };
            
            sb.Children.Add(doubleAnim);
            BeginStoryboard(sb);
        }

        /// <summary>
        /// Displays the active time filter on the time filter button.
        /// </summary>
        /// <param name="timeFilter">The time filter enum value that describes the active time filter.</param>
        public Task DisplayTimeFilterAsync(FilterTimeBase.TimeFilterValues timeFilter)
        {
            TimeFilterButton.Content = FilterTimeBase.EnumToString(timeFilter, true);
            // The work runs synchronously; the returned task is already completed and exists only
            // to match the asynchronous interface.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Signals the user that (any of) the current filter option(s) is/are active by changing the background of the filter area.
        /// </summary>
        /// <param name="active">True if any filter is active.</param>
        public Task SignalAnyFilterIsActive(bool active)
        {
            // An active filter makes the filter area red; when no filter is active the background
            // returns to the brush stored in the constructor.
            FilterPanelBorderProxy.Background = active ? new SolidColorBrush(Colors.Red) : FilterAreaDefaultBackgroundBrush;
            return Task.FromResult(false);
        }
        #endregion

        #region Event overrides

        // do the following during OnSourceInitialized() to give the Window
        // a handle (e.g. "this.WindowClosed += ..." does not work)
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // enable transparency glass effect from the outside
            GlassHelper.EnableBlurBehindWindow(WindowBorder, this);

            // The hook can be attached only from OnSourceInitialized on, because before that the
            // window has no handle for HwndSource.FromHwnd to resolve.
            HwndSource source = HwndSource.FromHwnd(WindowHandle);
            if (source != null)
            {
                source.AddHook(WndProcEx);
            }
        }
        #endregion

        #region Event handlers

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        private IntPtr WndProcEx(IntPtr hwndArg, int msg, IntPtr wParamArg, IntPtr lParamArg, ref bool handled)
        {
            switch (msg)
            {
                // Blur-behind is applied again after every position or size change of the window.
                case WM_WINDOWPOSCHANGED:
                    GlassHelper.EnableBlurBehindWindow(WindowBorder, this);
                    // Leaving handled false lets WPF run its own processing of WM_WINDOWPOSCHANGED
                    // as well; setting it to true would hide the message from WPF's move and
                    // resize handling.
                    handled = false;
                    return IntPtr.Zero;
            }

            return IntPtr.Zero;
        }


        protected override void AnimateMultiSwitcher(bool on)
        {
        }

        /// <summary>
        /// The header takes the current page's color, and every tab border returns to its own page
        /// color.
        /// </summary>
        protected override void AnimateToActiveColor()
        {
            AnimateBorderProperty(GetPageColor(CurrentPage), HeaderBorder, PageAnimationDuration);

            AnimateBorderProperty(historyPageBorder, HistoryTabBorder, ActivationAnimationDuration);
            AnimateBorderProperty(favoritesPageBorder, FavoritesTabBorder, ActivationAnimationDuration);
            AnimateBorderProperty(timestampPatternsPageBorder, TimestampsTabBorder, ActivationAnimationDuration);
            AnimateBorderProperty(guidPatternsPageBorder, GuidsTabBorder, ActivationAnimationDuration);
        }

        /// <summary>
        /// All borders fade to the inactive heading color, except the favorites tab, which takes
        /// the selected heading color.
        /// </summary>
        protected override void AnimateToInactiveColor()
        {
            AnimateBorderProperty(tabHeadingColor, HeaderBorder, DeactivationAnimationDuration);

            AnimateBorderProperty(tabHeadingColor, HistoryTabBorder, DeactivationAnimationDuration);
            AnimateBorderProperty(selectedTabHeadingColor, FavoritesTabBorder, DeactivationAnimationDuration);
            AnimateBorderProperty(tabHeadingColor, TimestampsTabBorder, DeactivationAnimationDuration);
            AnimateBorderProperty(tabHeadingColor, GuidsTabBorder, DeactivationAnimationDuration);
        }

        protected override void AnimateLogoColors(bool activated, int duration)
        {
            // Each call cross-fades one image pair: when activated, the second image fades to
            // opacity 1 and the first to 0. When not activated, the reverse happens.
            AnimateBooleanProperty(activated, LogoImageTwo, LogoImageOne, duration);
            AnimateBooleanProperty(activated, LogoImageFour, LogoImageThree, duration);
        }

        protected override void AnimateShortcutsHelp(bool expanding)
        {
            Storyboard sb = new Storyboard { AutoReverse = false };

            // shortcuts help grid is 104 points wide
            var doubleAnim0 = new DoubleAnimation
            {
                Name = "ShotcutsHelp_Width_DoubleAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, ShortcutsHelpAnimationDuration),
                From = expanding ? 0 : 104,
                To = expanding ? 104 : 0,
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8
            };
            Storyboard.SetTarget(doubleAnim0, ShortcutsGrid);
            Storyboard.SetTargetProperty(doubleAnim0, new PropertyPath(WidthProperty));

            sb.Children.Add(doubleAnim0);

            // No From is given, so both rectangles start from their current width. When expanding
            // they grow to the window's Width at the time the call is made, and a later window
            // resize does not change that target.
            var doubleAnim1 = new DoubleAnimation
            {
                Name = "ShotcutsHelp_TextArea_DoubleAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, ShortcutsHelpAnimationDuration),
                To = expanding ? Width : 0,
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8
            };
            // Two rectangles need two animations; the clone is a second instance with the same
            // timing and target width.
            var doubleAnim2 = doubleAnim1.Clone();

            Storyboard.SetTarget(doubleAnim1, ShortcutsBackgroundRect);
            Storyboard.SetTargetProperty(doubleAnim1, new PropertyPath(WidthProperty));
            Storyboard.SetTarget(doubleAnim2, ShortcutsAccentRect);
            Storyboard.SetTargetProperty(doubleAnim2, new PropertyPath(WidthProperty));

            sb.Children.Add(doubleAnim1);
            sb.Children.Add(doubleAnim2);

            // Both row animations mirror each other: the shortcuts row moves between 0 and 238
            // pixels and the gap row between 0 and 20 pixels, depending on direction.
            var gridAnim0 = new WCommon.GridLengthAnimation
            {
                Name = "ShotcutsHelp_ResizerGripRow_GridAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, ShortcutsHelpAnimationDuration),
                From = new GridLength(!expanding ? 238 : 0, GridUnitType.Pixel),
                To = new GridLength(expanding ? 238 : 0, GridUnitType.Pixel),
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8,
            };
            Storyboard.SetTarget(gridAnim0, ShortcutsRow);
            Storyboard.SetTargetProperty(gridAnim0, new PropertyPath(RowDefinition.HeightProperty));

            sb.Children.Add(gridAnim0);

            var gridAnim1 = new WCommon.GridLengthAnimation
            {
                Name = "ShotcutsHelp_ShortcutHelpRow_GridAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, ShortcutsHelpAnimationDuration),
                From = new GridLength(!expanding ? 20 : 0, GridUnitType.Pixel),
                To = new GridLength(expanding ? 20 : 0, GridUnitType.Pixel),
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8
            };
            Storyboard.SetTarget(gridAnim1, HelpGapRow);
            Storyboard.SetTargetProperty(gridAnim1, new PropertyPath(RowDefinition.HeightProperty));

            sb.Children.Add(gridAnim1);

            BeginStoryboard(sb);
            // The expander foreground is switched as soon as the storyboard starts, not when it
            // completes.
            ShortcutsHelpExpander.Foreground = (Brush)Resources["TextForeground_ScReductionDisabledBrush"];
        }

        /// <summary>
        /// This button opens the clip type filter popup
        /// </summary>
        private void ClipTypeFilterButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPopup((FrameworkElement)sender, TypeFilterPopup);
            SetFocusOnCurrentPageListView();
        }

        /// <summary>
        /// This button opens the time filter popup
        /// </summary>
        private void TimeFilterButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPopup((FrameworkElement)sender, TimeFilterPopup);
            SetFocusOnCurrentPageListView();
        }

        private void TimeFilterPopupSlider_ValueChanged(object sender, RoutedEventArgs e)
        {
            // The slider can report changes before a controller is attached; such early values are
            // dropped.
            if (Controller != null)
            {
                Controller.ModelSetTimeFilter(TimeFilterSlider.CurrentValue);
            }
        }

        private void HistoryListView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void HistoryTextFilterTextBox_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void HistoryTextFilterTextBox_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void ResizeGrip_VerticalSizeChanged(object sender, RoutedEventArgs e)
        {
            // Only a CustomResizeGrip as event source resizes the window; any other source is
            // ignored.
            var resizeGrip = e.Source as WCommon.CustomControls.CustomResizeGrip;
            if (resizeGrip == null)
            {
                return;
            }

            // The new height is the mouse's screen Y minus the window's top edge, plus 10.
            // Example: with the mouse at Y 700 and Top 200, Height becomes 510.
            Height = WCommon.CustomControls.CustomResizeGrip.MousePosition.Y - Top + 10;
        }

        private void TextFilterBox_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateShortcutHelpStates();
        }
        #endregion

        #region Helper Methods

        #region Interface implementation methods: The public accessible methods of a view that are accessed by the controller only

        void IDorsaTiaView.SetDorsaTiaViewAdapter(IDorsaTiaViewAdapter viewAdapter)
        {
            base.SetDorsaTiaViewAdapter(viewAdapter);
        }

        /// <summary>
        /// <para>Manually moves the view window forwards in the Z axis order onto the user interface, </para>
        /// <para>making this view visible and focused on the current desktop above all other windows. </para>
        /// <para>Sets the UI to the given view page.</para>
        /// </summary>
        Task IDorsaTiaView.BringToFrontAsync(DorsaTiaPage page)
        {
            return base.BringToFrontAsync(page);
        }

        /// <summary>
        /// Minimizes the view window to the taskbar
        /// </summary>
        void IDorsaTiaView.Minimize()
        {
            base.Minimize();
        }

        /// <summary>
        /// Toggles window visibility
        /// </summary>
        void IDorsaTiaView.ToggleMinimize()
        {
            base.ToggleMinimize();
        }
        
        /// <summary>
        /// Calling this method either activates or deactivates this view window, depending
        /// on the state, the window is currently in
        /// </summary>
        Task IDorsaTiaView.ToggleDeactivateAsync(DorsaTiaPage page)
        {
            return base.ToggleDeactivateAsync(page);
        }

        void IDorsaTiaView.MakeClickThrough(bool on)
        {
            base.MakeClickThrough(on);
        }

        void IDorsaTiaView.MakeTopInThread(bool mostTop)
        {
            base.MakeTopInThread(mostTop);
        }

        /// <summary>
        /// Reacts on a change of the active desktop
        /// </summary>
        void IDorsaTiaView.ReactOnDesktopChanged(bool isActiveDesktop)
        {
            base.ReactOnDesktopChanged(isActiveDesktop);
        }

        /// <summary>
        /// Synchronizes the Z order of the view window
        /// </summary>
        void IDorsaTiaView.SyncZOrderInThread()
        {
            base.SyncZOrderInThread();
        }

        void IDorsaTiaView.DisplayClipboardAutoMonitoringState(bool isActive)
        {
            base.DisplayClipboardAutoMonitoringState(isActive);
        }

        void IDorsaTiaView.DisplayHistoryRecordingState(bool isActive)
        {
            base.DisplayHistoryRecordingState(isActive);
        }

        /// <summary>
        /// Returns a task object that will call all individual page display methods
        /// </summary>
        Task IDorsaTiaView.DisplayCurrentPageAsync(
            ICurrentClipWrapperCollection<IClip> currentClipWrapper,
            IReversedQueue<IClip> clipHistory, int historyClipCountArg,
            SortableCollection<IClip> sortedFavorites, int favoritesClipCountArg,
            SortableCollection<ITimestampPattern> sortedTimestampPatterns,
            SortableCollection<IGuidPattern> sortedGuidPatterns)
        {
            return base.DisplayCurrentPageAsync(currentClipWrapper, clipHistory, historyClipCountArg,
                sortedFavorites, favoritesClipCountArg, sortedTimestampPatterns, sortedGuidPatterns);
        }

        /// <summary>
        /// Returns the display task for the current clip
        /// </summary>
        /// <param name="currentClips">The multi-clip container of which the current clip should be wrapped and displayed.</param>
        Task IDorsaTiaView.DisplayCurrentClipAsync(ICurrentClipWrapperCollection<IClip> currentClips)
        {
            return base.DisplayCurrentClipAsync(currentClips);
        }

        Task IDorsaTiaView.DisplayHistoryAsync(IReversedQueue<IClip> clipHistory, int historyClipCountArg)
        {
            return base.DisplayHistoryAsync(clipHistory, historyClipCountArg);
        }

        Task IDorsaTiaView.DisplayFavoritesAsync(SortableCollection<IClip> sortedFavorites, int favoritesClipCountArg)
        {
            return base.DisplayFavoritesAsync(sortedFavorites, favoritesClipCountArg);
        }

        Task IDorsaTiaView.DisplayTimestampPatternsAsync(SortableCollection<ITimestampPattern> sortedTimestampPatterns)
        {
            return base.DisplayTimestampPatternsAsync(sortedTimestampPatterns);
        }

        Task IDorsaTiaView.DisplayGuidPatternsAsync(SortableCollection<IGuidPattern> sortedGuidPatterns)
        {
            return base.DisplayGuidPatternsAsync(sortedGuidPatterns);
        }

        /// <summary>
        /// Scrolls the currently active clip list to its top.
        /// </summary>
        void IDorsaTiaView.ScrollListToTop()
        {
            base.ScrollListToTop();
        }

        /// <summary>
        /// Make clip visible in specified tab is usually called if user uses keyboard up or down key
        /// </summary>
        void IDorsaTiaView.MakeClipVisible(IClip clip, DorsaTiaPage page)
        {
            base.MakeClipVisible(clip, page);
        }

        /// <summary>
        /// Displays the given text in the text filter text box
        /// </summary>
        Task IDorsaTiaView.DisplayTextFilterAsync(string filterTextArg)
        {
            return base.DisplayTextFilterAsync(filterTextArg);
        }

        Task IDorsaTiaView.DisplayFavoritesFilterAsync(bool filterActive)
        {
            return base.DisplayFavoritesFilterAsync(filterActive);
        }

        Task IDorsaTiaView.DisplayClipTypeFilterAsync(ClipType clipTypeFilter)
        {
            return base.DisplayClipTypeFilterAsync(clipTypeFilter);
        }

        void IDorsaTiaView.PressShortcut(DorsaTiaShortcut shortcut)
        {
            base.PressShortcut(shortcut);
        }

        void IDorsaTiaView.DownShortcut(DorsaTiaShortcut shortcut)
        {
            base.DownShortcut(shortcut);
        }

        void IDorsaTiaView.ReleaseShortcut(DorsaTiaShortcut shortcut)
        {
            base.ReleaseShortcut(shortcut);
        }

        /// <summary>
        /// Displays the title of the currently active application
        /// </summary>
        void IDorsaTiaView.DisplayActiveApp(string activeAppArg)
        {
            base.DisplayActiveApp(activeAppArg);
        }

        /// <summary>
        /// Changes the Z position of the view window. If mostTopArg is true, the application stays the most top
        /// Z position in Windows. If mostTopArg is false, the application is in the normal visible window mode, just
        /// being a regular top-level application window.
        /// </summary>
        void IDorsaTiaView.ApplyStayOnTop(bool mostTopArg)
        {
            base.ApplyStayOnTop(mostTopArg);
        }

        /// <summary>
        /// Use this method to apply the window mode ("Normal" or "Gadget") to the view window.
        /// </summary>
        void IDorsaTiaView.ApplyWindowMode(bool gadgetModeArg)
        {
            base.ApplyWindowMode(gadgetModeArg);
        }

        /// <summary>
        /// Use this method to apply the shortcuts help expander chevron state to the view window
        /// </summary>
        /// <param name="expandedArg">True if expander should be expanded (and therefore the info layer with all help texts), false if not</param>
        void IDorsaTiaView.ApplyShortcutsHelpExpanded(bool expandedArg)
        {
            base.ApplyShortcutsHelpExpanded(expandedArg);
        }

        /// <summary>
        /// Returns a task that displays the specified time saved
        /// </summary>
        Task IDorsaTiaView.DisplayTimeSavedAsync(string timeSaved)
        {
            return base.DisplayTimeSavedAsync(timeSaved);
        }

        /// <summary>
        /// Displays the given usage values
        /// </summary>
        void IDorsaTiaView.DisplayRandomUsage(string lifetimeUsageRandom, string historySelectionUsageRandom, string favoritesUsageRandom)
        {
            base.DisplayRandomUsage(lifetimeUsageRandom, historySelectionUsageRandom, favoritesUsageRandom);
        }

        /// <summary>
        /// Notify the user that additional information is available about the progress of their actions
        /// </summary>
        /// <param name="titleArg">Title of the message</param>
        /// <param name="messageArg">Message content</param>
        void IDorsaTiaView.NotifyMessage(string titleArg, string messageArg)
        {
            base.NotifyMessage(titleArg, messageArg);
        }

        /// <summary>
        /// Makes the edit clip form visible to the user with the given clip inside.
        /// </summary>
        Task IDorsaTiaView.ShowEditClipFormAsync(IClip clip)
        {
            return base.ShowEditClipFormAsync(clip);
        }

        /// <summary>
        /// Polls the user for deletion confirmation and returns true if the deletion should occur, false otherwise
        /// </summary>
        bool IDorsaTiaView.UserConfirmedDeletionOfHistoryClips(ICollection<IClip> removeClips, bool isComplete)
        {
            return base.UserConfirmedDeletionOfHistoryClips(removeClips, isComplete);
        }

        /// <summary>
        /// Polls the user for deletion confirmation and returns true if the deletion should occur, false otherwise
        /// </summary>
        bool IDorsaTiaView.UserConfirmedDeletionOfFavorites(ICollection<IClip> removeClips)
        {
            return base.UserConfirmedDeletionOfFavorites(removeClips);
        }

        /// <summary>
        /// Polls the user for deletion confirmation and returns true if the deletion should occur, false otherwise
        /// </summary>
        bool IDorsaTiaView.UserConfirmedDeletionOfTimestampPatterns(ICollection<ITimestampPattern> removePatterns)
        {
            return base.UserConfirmedDeletionOfTimestampPatterns(removePatterns);
        }

        /// <summary>
        /// Polls the user for deletion confirmation and returns true if the deletion should occur, false otherwise
        /// </summary>
        bool IDorsaTiaView.UserConfirmedDeletionOfGuidPatterns(ICollection<IGuidPattern> removePatterns)
        {
            return base.UserConfirmedDeletionOfGuidPatterns(removePatterns);
        }

        /// <summary>
        /// Returns a task that notifies the user about a limitation that can not be fulfilled during the requested action
        /// </summary>
        Task IDorsaTiaView.DisplayLimitationAsync(string limitation)
        {
            return base.DisplayLimitationAsync(limitation);
        }

        IntPtr IDorsaTiaView.WindowHandle
        {
            get 
            { 
                return base.WindowHandle;
            }
        }

        bool IDorsaTiaView.IsActiveWindow
        {
            get
            {
                return base.IsActiveWindow;
            }
        }

        event EventHandler IDorsaTiaView.ViewClosed
        {
            add
            {
                base.ViewClosed += value;
            }

            remove
            {
                base.ViewClosed -= value;
            }
        }

        #endregion Interface implementation methods: The public accessible methods of a view that are accessed by the controller only

        private async void History_SwitcherButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the History handler also tests Initializing, because the constructor checks
            // HistorySwitcherButton before initialization finishes.
            if (!Initializing && !AdjustingSwitcherButtons)
            {
                await Controller.ModelSwitchToPageAsync(DorsaTiaPage.History);
            }
        }

        private async void Favorites_SwitcherButton_Click(object sender, RoutedEventArgs e)
        {
            // AdjustingSwitcherButtons blocks page requests while switcher states are being set
            // from code, so those changes do not cause another page switch.
            if (!AdjustingSwitcherButtons)
            {
                await Controller.ModelSwitchToPageAsync(DorsaTiaPage.Favorites);
            }
        }

        private async void TimestampPatterns_SwitcherButton_Click(object sender, RoutedEventArgs e)
        {
            if (!AdjustingSwitcherButtons)
            {
                await Controller.ModelSwitchToPageAsync(DorsaTiaPage.TimestampPatterns);
            }
        }

        private async void Guids_SwitcherButton_Click(object sender, RoutedEventArgs e)
        {
            if (!AdjustingSwitcherButtons)
            {
                await Controller.ModelSwitchToPageAsync(DorsaTiaPage.GuidPatterns);
            }
        }

        /// <summary>
        /// Animates the border color of the given element to the given color
        /// </summary>
        private void AnimateBorderProperty(Color toColor, DependencyObject element, int duration)
        {
            Storyboard sb = new Storyboard { AutoReverse = false };

            var colorAnim = new ColorAnimation
            {
                Name = "BorderColor_ColorAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, duration),
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8,
                To = toColor
            };
            Storyboard.SetTarget(colorAnim, element);
            // The animation targets the colour of the element's border brush, so the element must be
            // a Border with a SolidColorBrush set.
            Storyboard.SetTargetProperty(colorAnim, new PropertyPath("(Border.BorderBrush).(SolidColorBrush.Color)"));

            sb.Children.Add(colorAnim);

            BeginStoryboard(sb);
        }

        /// <summary>
        /// Cross-fades the opacity of two elements depending on the activation state
        /// </summary>
        private void AnimateBooleanProperty(bool activated, DependencyObject toElement, DependencyObject fromElement, int duration)
        {
            Storyboard sb = new Storyboard { AutoReverse = false };

            var doubleAnim0 = new DoubleAnimation
            {
                Name = "BooleanPropertyInactive_DoubleAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, duration),
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8,
                To = activated ? 1 : 0
            };

            var doubleAnim1 = new DoubleAnimation
            {
                Name = "BooleanPropertyActive_DoubleAnimation",
                Duration = new TimeSpan(0, 0, 0, 0, duration),
                AccelerationRatio = 0.2,
                DecelerationRatio = 0.8,
                To = activated ? 0 : 1
            };
            Storyboard.SetTarget(doubleAnim0, toElement);
            Storyboard.SetTargetProperty(doubleAnim0, new PropertyPath("Opacity"));
            Storyboard.SetTarget(doubleAnim1, fromElement);
            Storyboard.SetTargetProperty(doubleAnim1, new PropertyPath("Opacity"));

            sb.Children.Add(doubleAnim0);
            sb.Children.Add(doubleAnim1);

            BeginStoryboard(sb);
        }
        #endregion
    }
}
