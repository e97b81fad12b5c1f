/*
 * Forms the abstract base of a borderless WPF window that is kept off the taskbar. Derived windows
 * supply the animations by overriding the abstract Animate methods. They also fill the protected
 * proxy properties with their own controls, styles, templates and materials, so code in this class
 * can work on them without knowing the concrete markup. The constructor sets the starting flags
 * and subscribes the window's Closed, Activated, Deactivated, StateChanged, LocationChanged and
 * KeyDown events. It then calls InitializeViewState and finally SetInactiveAppearance.
 */
namespace DorsaTia.UI.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Input;
    using CustomControls;
    using Logic;
    using Logic.Base;
    using Logic.MVC;
    using AppBase;

    public abstract partial class DorsaTiaView : Window
    {
        /// <summary>
        /// Page count as a constant; it is independent of the capacity of seven given to the
        /// switcher button list in the constructor.
        /// </summary>
        protected const Int32 PagesCount = 4;
        protected const Boolean FadeEffect = false;
        /// <summary>
        /// Default placement is 100 from the left and 30 from the top, in WPF device-independent
        /// units.
        /// </summary>
        protected const Int32 DefaultLeft = 100;
        protected const Int32 DefaultTop = 30;
        /// <summary>
        /// Default size is 344 wide by 824 tall, a tall narrow window.
        /// </summary>
        protected const Int32 DefaultWidth = 344;
        protected const Int32 DefaultHeight = 824;
        /// <summary>
        /// Animation lengths; deactivation (400) runs well over twice as long as activation (150).
        /// </summary>
        protected const Int32 PageAnimationDuration = 400;
        protected const Int32 ActivationAnimationDuration = 150;
        protected const Int32 DeactivationAnimationDuration = 400;
        protected const Int32 ShortcutsHelpAnimationDuration = 800;

        /// <summary>
        /// Readonly and created in the constructor, but not started there.
        /// </summary>
        private readonly Stopwatch _stopwatch;

        /// <summary>
        /// The clip currently shown, paired with its type in _currentClipType below.
        /// </summary>
        private IClip _currentClip;

        private ClipType _currentClipType;

        /// <summary>
        /// One context menu per list view: clips, history, favorites, timestamps and GUIDs.
        /// </summary>
        private ContextMenu _clipListViewContextMenu;
        private ContextMenu _historyListViewContextMenu;
        private ContextMenu _favoritesListViewContextMenu;
        private ContextMenu _timestampsListViewContextMenu;
        private ContextMenu _guidsListViewContextMenu;

        /// <summary>
        /// Starts false, since the constructor never sets it.
        /// </summary>
        private Boolean _contextMenuInitialized;

        private MenuItem _pasteMenuItem;
        private MenuItem _editMenuItem;
        private MenuItem _reClipboardMenuItem;

        /// <summary>
        /// Raised for listeners outside the window; it is separate from the WPF Closed event, which
        /// the constructor routes to OnWindowClosed.
        /// </summary>
        public event EventHandler ViewClosed;
        /// <summary>
        /// The only public abstract member, so code outside the class hierarchy can switch pages.
        /// </summary>
        public abstract void AnimateToPage(DorsaTiaPage page);
        protected abstract void AnimateMultiSwitcher(Boolean on);
        protected abstract void AnimateToActiveColor();
        protected abstract void AnimateToInactiveColor();
        /// <summary>
        /// Takes the duration as a parameter, so each caller chooses the length instead of using
        /// one of the constants above.
        /// </summary>
        protected abstract void AnimateLogoColors(Boolean colored, Int32 duration);
        protected abstract void AnimateShortcutsHelp(Boolean expanding);

        /// <summary>
        /// Initializing is set first and is not cleared here, so it is still true after
        /// construction when the view state is initialized and the inactive appearance applied.
        /// Those two calls come after the event subscriptions.
        /// </summary>
        protected DorsaTiaView()
        {
            Initializing = true;
            FirstView = true;
            // This WinForms call enables visual styles for Windows Forms controls created
            // afterwards in the process.
            System.Windows.Forms.Application.EnableVisualStyles();
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            // Unlike the other proxies, which stay null until a derived window assigns them, this
            // list exists from construction. Code that adds to it or enumerates it never sees
            // null.
            PageSwitcherButtonsProxy = new List<SwitcherButton>(7);
            // default of the enum gives its zero value as the starting page.
            CurrentPage = default(DorsaTiaPage);
            _stopwatch = new Stopwatch();
            Closed += OnWindowClosed;
            Activated += OnWindowActivated;
            Deactivated += OnWindowDeactivated;
            StateChanged += OnWindowStateChanged;
            LocationChanged += OnWindowLocationChanged;
            KeyDown += OnKeyDown_View;
            InitializeViewState();
            SetInactiveAppearance();
        }

        /// <summary>
        /// Filled only through SetWindowHandle and exposed read-only through WindowHandle, so
        /// outside code cannot replace it.
        /// </summary>
        private IntPtr _windowHandle;

        private void SetWindowHandle(IntPtr handle)
        {
            _windowHandle = handle;
        }

        public IntPtr WindowHandle
        {
            get { return _windowHandle; }
        }

        /// <summary>
        /// Exposes the WPF IsActive flag publicly under another name.
        /// </summary>
        public Boolean IsActiveWindow
        {
            get { return IsActive; }
        }

        protected Boolean Initializing { get; set; }

        protected Boolean SetSilently { get; set; }

        protected Boolean FirstView { get; set; }

        protected Boolean GadgetHosted { get; set; }

        protected Boolean ClickThrough { get; set; }

        protected IntPtr GadgetWindowHandle { get; set; }

        /// <summary>
        /// Counter paired with StayOnTopFlag; its changes are made by callers of the protected
        /// setter.
        /// </summary>
        protected Int32 SetAsTopCount { get; set; }



        #region Proxies

        /// <summary>
        /// Each clip state below (current, manual read, unsupported, empty, white space, limited
        /// images, too large) has a style and data template pair. A derived window supplies them
        /// for the clip list views.
        /// </summary>
        protected Style CurrentClipListViewItemStyle { get; set; }
        protected DataTemplate CurrentClipListViewItemTemplate { get; set; }

        protected Style ManualReadClipListViewItemStyle { get; set; }
        protected DataTemplate ManualReadClipListViewItemTemplate { get; set; }

        protected Style UnsupportedClipListViewItemStyle { get; set; }
        protected DataTemplate UnsupportedClipListViewItemTemplate { get; set; }

        protected Style EmptyClipListViewItemStyle { get; set; }
        protected DataTemplate EmptyClipListViewItemTemplate { get; set; }

        protected Style WhiteSpaceClipListViewItemStyle { get; set; }
        protected DataTemplate WhiteSpaceClipListViewItemTemplate { get; set; }

        protected Style LimitedImagesClipListViewItemStyle { get; set; }
        protected DataTemplate LimitedImagesClipListViewItemTemplate { get; set; }

        protected Style ClipTooLargeClipListViewItemStyle { get; set; }
        protected DataTemplate ClipTooLargeClipListViewItemTemplate { get; set; }

        /// <summary>
        /// Plain and filtered item styles carry no matching template.
        /// </summary>
        protected Style ClipListViewItemStyle { get; set; }

        protected Style ClipFilteredListViewItemStyle { get; set; }

        protected Boolean StayOnTopFlag { get; set; }

        protected Boolean StandardWindowModeFlag { get; set; }

        protected Boolean IgnoreStayOnTopCheckBoxEvents { get; set; }

        protected Boolean IgnoreWindowModeCheckBoxEvents { get; set; }

        protected Boolean IgnoreShortcutsHelpExpanderEvents { get; set; }

        protected Boolean WindowButtonsEnabled { get; set; }

        protected Boolean AdjustingSwitcherButtons { get; set; }

        /// <summary>
        /// Adapter through which the view reaches the controller; it is null until a derived window
        /// sets it.
        /// </summary>
        protected IDorsaTiaViewAdapter Controller { get; set; }

        protected ImageButton WindowMinimizeButtonProxy { get; set; }

        protected ImageButton WindowCloseButtonProxy { get; set; }

        protected CheckBox ClipboardAutoMonitoringCheckBoxProxy { get; set; }

        protected ImageToggleButton HistoryRecordingButtonProxy { get; set; }

        protected CheckBox StayOnTopCheckBoxProxy { get; set; }

        protected CheckBox WindowModeCheckBoxProxy { get; set; }

        protected Expander ShortcutsHelpExpanderProxy { get; set; }

        protected List<SwitcherButton> PageSwitcherButtonsProxy { get; set; }

        protected ClipListView CurrentClipboardContainerProxy { get; set; }

        protected Image CurrentClipboardItemTypeIconProxy { get; set; }

        protected TextBlock CurrentClipboardTextPreviewProxy { get; set; }

        protected Image CurrentClipboardImagePreviewProxy { get; set; }

        protected ClipListView HistoryListViewProxy { get; set; }

        protected ClipListView FavoritesListViewProxy { get; set; }

        protected ClipListView TimestampPatternsListViewProxy { get; set; }

        protected ClipListView GuidPatternsListViewProxy { get; set; }






        #region Color Proxies

        /// <summary>
        /// One material per page colour, plus InactiveColorProxy used for the inactive look.
        /// </summary>
        protected DiffuseMaterial HistoryColorProxy { get; set; }

        protected DiffuseMaterial FavoritesColorProxy { get; set; }

        protected DiffuseMaterial TimestampsColorProxy { get; set; }

        protected DiffuseMaterial GuidsColorProxy { get; set; }

        protected DiffuseMaterial InactiveColorProxy { get; set; }

        #endregion
        #endregion



        #region Fields

        #region Private

        /// <summary>
        /// -1 marks that no index has been recorded yet; any real list index is 0 or greater.
        /// </summary>
        private Int32 _lastIndex = -1;
        private Int32 _lastSubIndex = -1;

        #endregion


        /// <summary>
        /// Two integer style values kept side by side so the window can switch between
        /// click-through and normal.
        /// </summary>
        protected Int32 ClickThroughStyle { get; set; }

        protected Int32 NoClickThroughStyle { get; set; }

        /// <summary>
        /// Set to the enum's zero value in the constructor; CurrentPageSwitcherButton is held
        /// separately and is not set there.
        /// </summary>
        protected DorsaTiaPage CurrentPage { get; set; }

        protected SwitcherButton CurrentPageSwitcherButton { get; set; }

        protected Boolean HistoryTypeMultiSwitcherPressed { get; set; }

        /// <summary>
        /// Layout flags read together with ListViewEmptyWhileLayoutCollapsed.
        /// </summary>
        protected Boolean LayoutExpanded { get; set; }

        protected Boolean ListViewEmptyWhileLayoutCollapsed { get; set; }



        #region Filter Controls (Proxies)

        protected TextBox TextFilterTextBoxProxy { get; set; }

        protected ImageButton TimeFilterImageButtonProxy { get; set; }

        protected ToggleButton FavoritesFilterToggleButtonProxy { get; set; }

        protected Grid FilterPanelProxy { get; set; }

        protected Border FilterPanelBorderProxy { get; set; }

        /// <summary>
        /// Background brush for the filter area, kept in its own property.
        /// </summary>
        protected Brush FilterAreaDefaultBackgroundBrush { get; set; }

        #endregion


        protected TextBlock DorsaTiaLogoClaimProxy { get; set; }

        protected Thickness BorderMargin { get; set; }

        protected TimeSlider TimeFilterPopupSliderProxy { get; set; }

        protected TextBlock HistoryHeaderProxy { get; set; }
        protected TextBlock FavoritesHeaderProxy { get; set; }
        protected TextBlock TimestampsHeaderProxy { get; set; }
        protected TextBlock GuidsHeaderProxy { get; set; }

        protected Popup TypeFilterPopupProxy { get; set; }

        protected ImageButton ClipTypeFilterProxy { get; set; }

        #endregion



        #region Keyboard Shortcuts Handling

        #region Construction for holding keys down

        /// <summary>
        /// Private setters: only this class changes the held-key state, and derived windows can
        /// only read it.
        /// </summary>
        protected Boolean CtrlHoldDown { get; private set; }
        protected Boolean ShiftHoldDown { get; private set; }

        #endregion

        #region ProxyControls

        /// <summary>
        /// Shortcut help controls for one, two and three Ctrl presses, supplied by the derived
        /// window.
        /// </summary>
        protected ShortcutButton ShortcutCtrlButtonProxy { get; set; }
        protected TextBox ShortcutCtrlDescriptionProxy { get; set; }

        protected Grid ShortcutCtrlCtrlProxy { get; set; }
        protected ShortcutButton ShortcutCtrlCtrlButtonProxy { get; set; }
        protected TextBox ShortcutCtrlCtrlDescriptionProxy { get; set; }

        protected Grid ShortcutCtrlCtrlCtrlProxy { get; set; }

        #endregion
        #endregion
    }
}
