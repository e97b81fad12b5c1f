/*
 * Implements the display side of an abstract window: the controller adapter hands it collections
 * and states, and it binds them to the page list views, switches pages, tracks Ctrl/Shift hold
 * state, and changes window state, z-order and extended style through native calls. The list
 * display methods set ItemsSource and the context menu only while ItemsSource is still null, and
 * on later calls just refresh. Every Display…Async method does its work synchronously and returns
 * an already completed task. The protected Proxy properties give subclasses get/set access to the
 * shortcut-help grids, buttons and description boxes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.MVC;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Win.Common.Native;
using DorsaTia.AppBase;

namespace DorsaTia.UI.Common
{
	public abstract partial class DorsaTiaView : Window
	{
		/// <summary>
		/// Each Proxy property below reads and writes the same-named backing field with a lowercase
		/// first letter, with no checks, so a subclass can fetch or swap the control.
		/// </summary>
		protected CustomControls.ShortcutButton ShortcutCtrlCtrlCtrlButtonProxy
		{
			get { return shortcutCtrlCtrlCtrlButton; }
			set { shortcutCtrlCtrlCtrlButton = value; }
		}
		protected TextBox ShortcutCtrlCtrlCtrlDescriptionProxy
		{
			get { return shortcutCtrlCtrlCtrlDescription; }
			set { shortcutCtrlCtrlCtrlDescription = value; }
		}
		protected Grid ShortcutEscProxy
		{
			get { return shortcutEsc; }
			set { shortcutEsc = value; }
		}
		protected TextBox ShortcutEscDescriptionProxy
		{
			get { return shortcutEscDescription; }
			set { shortcutEscDescription = value; }
		}
		protected CustomControls.ShortcutButton ShortcutEscButtonProxy
		{
			get { return shortcutEscButton; }
			set { shortcutEscButton = value; }
		}
		protected Grid ShortcutCtrlDProxy
		{
			get { return shortcutCtrlD; }
			set { shortcutCtrlD = value; }
		}
		protected CustomControls.ShortcutButton ShortcutCtrlDButtonProxy
		{
			get { return shortcutCtrlDButton; }
			set { shortcutCtrlDButton = value; }
		}
		protected TextBox ShortcutCtrlDDescriptionProxy
		{
			get { return shortcutCtrlDDescription; }
			set { shortcutCtrlDDescription = value; }
		}
		protected Grid ShortcutCtrlCProxy
		{
			get { return shortcutCtrlC; }
			set { shortcutCtrlC = value; }
		}
		protected Image ShortcutCtrlCMouseProxy
		{
			get { return shortcutCtrlCMouse; }
			set { shortcutCtrlCMouse = value; }
		}
		protected CustomControls.ShortcutButton ShortcutCtrlCButtonProxy
		{
			get { return shortcutCtrlCButton; }
			set { shortcutCtrlCButton = value; }
		}
		protected TextBox ShortcutCtrlCDescriptionProxy
		{
			get { return shortcutCtrlCDescription; }
			set { shortcutCtrlCDescription = value; }
		}
		protected Grid ShortcutLeftRightProxy
		{
			get { return shortcutLeftRight; }
			set { shortcutLeftRight = value; }
		}
		protected CustomControls.ShortcutButton ShortcutLeftRightButtonProxy
		{
			get { return shortcutLeftRightButton; }
			set { shortcutLeftRightButton = value; }
		}
		protected TextBox ShortcutLeftRightDescriptionProxy
		{
			get { return shortcutLeftRightDescription; }
			set { shortcutLeftRightDescription = value; }
		}
		protected Grid ShortcutUpDownProxy
		{
			get { return shortcutUpDown; }
			set { shortcutUpDown = value; }
		}
		protected CustomControls.ShortcutButton ShortcutUpDownButtonProxy
		{
			get { return shortcutUpDownButton; }
			set { shortcutUpDownButton = value; }
		}
		protected Grid ShortcutCtrlVProxy
		{
			get { return shortcutCtrlV; }
			set { shortcutCtrlV = value; }
		}
		protected CustomControls.ShortcutButton ShortcutCtrlVButtonProxy
		{
			get { return shortcutCtrlVButton; }
			set { shortcutCtrlVButton = value; }
		}
		protected TextBox ShortcutCtrlVDescriptionProxy
		{
			get { return shortcutCtrlVDescription; }
			set { shortcutCtrlVDescription = value; }
		}
		protected Grid ShortcutEnterProxy
		{
			get { return shortcutEnter; }
			set { shortcutEnter = value; }
		}
		protected CustomControls.ShortcutButton ShortcutEnterButtonProxy
		{
			get { return shortcutEnterButton; }
			set { shortcutEnterButton = value; }
		}
		protected TextBox ShortcutEnterDescriptionProxy
		{
			get { return shortcutEnterDescription; }
			set { shortcutEnterDescription = value; }
		}
		protected Grid ShortcutCtrlNumProxy
		{
			get { return shortcutCtrlNum; }
			set { shortcutCtrlNum = value; }
		}
		protected CustomControls.ShortcutButton ShortcutCtrlNumButtonProxy
		{
			get { return shortcutCtrlNumButton; }
			set { shortcutCtrlNumButton = value; }
		}
		protected Grid ShortcutAnyNumberProxy
		{
			get { return shortcutAnyNumber; }
			set { shortcutAnyNumber = value; }
		}
		protected CustomControls.ShortcutButton ShortcutAnyNumberButtonProxy
		{
			get { return shortcutAnyNumberButton; }
			set { shortcutAnyNumberButton = value; }
		}
		protected TextBox ShortcutAnyNumberDescriptionProxy
		{
			get { return shortcutAnyNumberDescription; }
			set { shortcutAnyNumberDescription = value; }
		}
		protected Grid ShortcutDelProxy
		{
			get { return shortcutDel; }
			set { shortcutDel = value; }
		}
		protected CustomControls.ShortcutButton ShortcutDelButtonProxy
		{
			get { return shortcutDelButton; }
			set { shortcutDelButton = value; }
		}
		protected TextBox ShortcutDelDescriptionProxy
		{
			get { return shortcutDelDescription; }
			set { shortcutDelDescription = value; }
		}
		protected Grid ShortcutAnyLetterProxy
		{
			get { return shortcutAnyLetter; }
			set { shortcutAnyLetter = value; }
		}
		protected CustomControls.ShortcutButton ShortcutAnyLetterButtonProxy
		{
			get { return shortcutAnyLetterButton; }
			set { shortcutAnyLetterButton = value; }
		}
		protected TextBox ShortcutAnyLetterDescriptionProxy
		{
			get { return shortcutAnyLetterDescription; }
			set { shortcutAnyLetterDescription = value; }
		}

		/// <summary>
		/// Maps CurrentPage to its list view and returns null for any other page value, so callers
		/// must test for null, as ScrollListToTop does.
		/// </summary>
		private CustomControls.ClipListView getCurrentPageListView()
		{
			switch (CurrentPage)
			{
				case DorsaTiaPage.History:
					return HistoryListViewProxy;
				case DorsaTiaPage.Favorites:
					return FavoritesListViewProxy;
				case DorsaTiaPage.Timestamps:
					return TimestampPatternsListViewProxy;
				case DorsaTiaPage.Guids:
					return GuidPatternsListViewProxy;
				default:
					return null;
			}
		}
		/// <summary>
		/// Only null or "" count as empty; text made of spaces counts as a filter.
		/// </summary>
		private bool isFilterTextBoxEmpty()
		{
			return string.IsNullOrEmpty(TextFilterTextBoxProxy.Text);
		}

		#region MVC

		/// <summary>
		/// Stores the adapter as Controller with no null check; a later call replaces the earlier
		/// one.
		/// </summary>
		public void SetDorsaTiaViewAdapter(IDorsaTiaViewAdapter adapter)
		{
			Controller = adapter;
		}

		public virtual void HideView()
		{
			Hide();
		}

		/// <summary>
		/// Minimizes with no check, unlike ToggleMinimize, which first checks
		/// StandardWindowModeFlag.
		/// </summary>
		public void Minimize()
		{
			WindowState = WindowState.Minimized;
		}
		/// <summary>
		/// Does nothing unless StandardWindowModeFlag is set; a minimized window is restored and
		/// activated rather than toggled.
		/// </summary>
		public void ToggleMinimize()
		{
			if (!StandardWindowModeFlag)
			{
				return;
			}
			if (WindowState == WindowState.Minimized) 
			{
				AdjustWindowStateForActivation();
				TryToActivate();
				return;
			}
			// A window that is open but not in the foreground is brought forward instead of
			// minimized, but only when more than 500 ms have passed on _stopwatch; within
			// that window of time the toggle minimizes even if another window holds the
			// foreground.
			IntPtr foregroundWindow32 = NativeMethods.GetForegroundWindow32();
			// Stopping freezes ElapsedMilliseconds so the test below reads a fixed value; nothing
			// in this method restarts the stopwatch.
			_stopwatch.Stop();
			// With another window in front, 800 ms elapsed activates this window and returns,
			// while 300 ms falls through and minimizes it.
			if (WindowHandle != foregroundWindow32 && _stopwatch.ElapsedMilliseconds > 500L) 
			{
				TryToActivate();
				return;
			}
			WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// Shutdown is set before Close, so it already reads true while the close runs.
		/// </summary>
		public virtual void CloseView()
		{
			Shutdown = true;
			Close();
		}

		/// <summary>
		/// Returns early when the current page has no list view or its list is empty, and skips the
		/// scroll while the list has no ScrollViewer.
		/// </summary>
		public void ScrollListToTop()
		{
			CustomControls.ClipListView currentPageListView = getCurrentPageListView();
			if (currentPageListView == null || currentPageListView.Items.Count < 1)
			{
				return;
			}
			if (currentPageListView.ScrollViewer != null)
			{
				currentPageListView.ScrollViewer.ScrollToTop();
			}
		}
		/// <summary>
		/// Asking for the page already shown returns at once, with no animation or help update. The
		/// filter panel stays opaque and clickable on History and Favorites, and fades to 0.2 with
		/// hit testing off on Timestamps and Guids; any other page keeps opacity 1.0 and leaves hit
		/// testing as it was. CurrentPage is assigned only after the switcher and animation calls,
		/// so they still see the old page, while UpdateShortcutHelpStates sees the new one.
		/// </summary>
		public virtual void SwitchToPage(DorsaTiaPage page)
		{
			if (page == CurrentPage)
			{
				return;
			}
			double opacity = 1.0;
			switch (page)
			{
				case DorsaTiaPage.History:
				case DorsaTiaPage.Favorites:
					{
						FilterPanelProxy.IsHitTestVisible = true;
						break;
					}
				case DorsaTiaPage.Timestamps:
				case DorsaTiaPage.Guids:
					{
						opacity = 0.2;
						FilterPanelProxy.IsHitTestVisible = false;
						break;
					}
			}
			AdjustSwitcherButtons(page);
			AnimateToPage(page);
			FadePanel(FilterPanelProxy, opacity);
			CurrentPage = page;
			UpdateShortcutHelpStates();
		}
		public void DisplayClipboardAutoMonitoringState(bool active)
		{
			ClipboardAutoMonitoringCheckBoxProxy.IsChecked = active;
		}
		public void DisplayHistoryRecordingState(bool active)
		{
			HistoryRecordingButtonProxy.IsChecked = active;
		}

		/// <summary>
		/// The XML elements are set up on the first call before any null check, so that happens
		/// even for a null collection. A normal clip gets the current-clip style and template. A
		/// meta clip gets the style and template that match its concrete type, falling back to the
		/// current-clip pair, and also gets single selection and focus on the current page list.
		/// </summary>
		public Task DisplayCurrentClipAsync(ICurrentClipWrapperCollection<IClip> currentClipboard)
		{
			if (!isXmlInitialized)
			{
				initializeXmlElements();
			}
			if (currentClipboard == null || currentClipboard.CurrentClip == null)
			{
				return Task.FromResult<bool>(false);
			}
			_currentClip = currentClipboard.CurrentClip;
			if (!_currentClip.IsMetaClip)
			{
				CurrentClipboardContainerProxy.ItemContainerStyle = CurrentClipListViewItemStyle;
				CurrentClipboardContainerProxy.ItemTemplate = CurrentClipListViewItemTemplate;
			}
			else
			{
				if (_currentClip is ClipManualRead)
				{
					CurrentClipboardContainerProxy.ItemContainerStyle = ManualReadClipListViewItemStyle;
					CurrentClipboardContainerProxy.ItemTemplate = ManualReadClipListViewItemTemplate;
				}
				else if (_currentClip is ClipUnsupported)
				{
					CurrentClipboardContainerProxy.ItemContainerStyle = UnsupportedClipListViewItemStyle;
					CurrentClipboardContainerProxy.ItemTemplate = UnsupportedClipListViewItemTemplate;
				}
				else if (_currentClip is ClipEmpty)
				{
					CurrentClipboardContainerProxy.ItemContainerStyle = EmptyClipListViewItemStyle;
					CurrentClipboardContainerProxy.ItemTemplate = EmptyClipListViewItemTemplate;
				}
				else if (_currentClip is ClipWhiteSpace)
				{
					CurrentClipboardContainerProxy.ItemContainerStyle = WhiteSpaceClipListViewItemStyle;
					CurrentClipboardContainerProxy.ItemTemplate = WhiteSpaceClipListViewItemTemplate;
				}
				else if (_currentClip is ClipLimitedImagesCount)
				{
					CurrentClipboardContainerProxy.ItemContainerStyle = LimitedImagesClipListViewItemStyle;
					CurrentClipboardContainerProxy.ItemTemplate = LimitedImagesClipListViewItemTemplate;
				}
				else if (_currentClip is ClipTooLarge)
				{
					CurrentClipboardContainerProxy.ItemContainerStyle = ClipTooLargeClipListViewItemStyle;
					CurrentClipboardContainerProxy.ItemTemplate = ClipTooLargeClipListViewItemTemplate;
				}
				else
				{
					CurrentClipboardContainerProxy.ItemTemplate = CurrentClipListViewItemTemplate;
					CurrentClipboardContainerProxy.ItemContainerStyle = CurrentClipListViewItemStyle;
				}
				CurrentClipboardContainerProxy.SelectionMode = SelectionMode.Single;
				SetFocusOnCurrentPageListView();
			}
			// The wrapper collection, not the single clip, becomes ItemsSource. The context menu
			// and the ContextMenuOpening handler are attached only in this first-bind branch, so
			// the handler is subscribed once.
			if (CurrentClipboardContainerProxy.ItemsSource == null)
			{
				if (currentClipboard.CurrentClip != null)
				{
					CurrentClipboardContainerProxy.ItemsSource = currentClipboard;
				}
				CurrentClipboardContainerProxy.ContextMenu = _clipListViewContextMenu;
				CurrentClipboardContainerProxy.ContextMenuOpening += onCurrentClipboardContextMenuOpening;
			}
			else
			{
				// Once bound, the same collection is reused and only re-read.
				CurrentClipboardContainerProxy.Refresh();
			}
			return Task.FromResult<bool>(false);
		}
		/// <summary>
		/// Returns without changes on a null collection. The header is rebuilt on every call, but
		/// ItemsSource, the context menu and ContextMenuOpening are wired only on first bind. After
		/// the refresh, a pending _lastIndex is restored as the selection, and the item style shows
		/// whether a filter hides clips.
		/// </summary>
		public Task DisplayHistoryAsync(IReversedQueue<IClip> historyFiltered, int unfilteredCount)
		{
			if (historyFiltered == null)
			{
				return Task.FromResult<bool>(false);
			}
			HistoryHeaderProxy.Text = getHeaderText(DorsaTiaPage.History, historyFiltered, unfilteredCount);
			if (HistoryListViewProxy.ItemsSource == null)
			{
				HistoryListViewProxy.ItemsSource = historyFiltered;
				HistoryListViewProxy.ContextMenu = _historyListViewContextMenu;
				HistoryListViewProxy.ContextMenuOpening += onHistoryContextMenuOpening;
			}
			HistoryListViewProxy.Refresh();
			// SelectedIndex is set from _lastIndex even when it is -1, which clears the selection.
			HistoryListViewProxy.SelectedIndex = _lastIndex;
			if (_lastIndex > -1 && HistoryListViewProxy.Items.Count > 0)
			{
				// If the remembered index now lies past the end, one row earlier is used: with
				// _lastIndex 5 and 5 items, position 4 is chosen.
				int historyNewSelectedIndex = (_lastIndex < HistoryListViewProxy.Items.Count) ? _lastIndex : (_lastIndex - 1);
				HistoryListViewProxy.Items.MoveCurrentToPosition(historyNewSelectedIndex);
				// Resetting to -1 makes the restore happen only once per saved index.
				_lastIndex = -1;
			}
			// The list counts as filtered only when it has at least two fewer items than the
			// total: with 10 unfiltered, 9 shown is not filtered but 8 is.
			bool filtered = historyFiltered.Count < unfilteredCount - 1;
			// The style is swapped only when the target style is loaded and not already applied,
			// which avoids re-templating the items on every refresh.
			if (filtered && ClipFilteredListViewItemStyle != null && HistoryListViewProxy.ItemContainerStyle != ClipFilteredListViewItemStyle)
			{
				HistoryListViewProxy.ItemContainerStyle = ClipFilteredListViewItemStyle;
			}
			else if (!filtered && ClipListViewItemStyle != null && HistoryListViewProxy.ItemContainerStyle != ClipListViewItemStyle)
			{
				HistoryListViewProxy.ItemContainerStyle = ClipListViewItemStyle;
			}
			return Task.FromResult<bool>(false);
		}
		/// <summary>
		/// Same first-bind pattern as history, with no filter styling. The generator StatusChanged
		/// handler is attached after the refresh, on each call.
		/// </summary>
		public Task DisplayFavoritesAsync(SortableCollection<IClip> favoritesFiltered, int unfilteredCount)
		{
			if (favoritesFiltered == null)
			{
				return Task.FromResult<bool>(false);
			}
			FavoritesHeaderProxy.Text = getHeaderText(DorsaTiaPage.Favorites, favoritesFiltered, unfilteredCount);
			if (FavoritesListViewProxy.ItemsSource == null)
			{
				FavoritesListViewProxy.ItemsSource = favoritesFiltered;
				FavoritesListViewProxy.ContextMenu = _favoritesListViewContextMenu;
			}
			FavoritesListViewProxy.Refresh();
			FavoritesListViewProxy.ItemContainerGenerator.StatusChanged += onFavoritesItemContainerGeneratorStatusChanged;
			return Task.FromResult<bool>(false);
		}
		/// <summary>
		/// Header, first bind and refresh follow the favorites pattern, with the pattern count
		/// passed to string.Format.
		/// </summary>
		public Task DisplayTimestampPatternsAsync(SortableCollection<ITimestampPattern> timestampPatterns)
		{
			if (timestampPatterns == null)
			{
				return Task.FromResult<bool>(false);
			}
			TimestampsHeaderProxy.Text = string.Format("PatternsCount_1", timestampPatterns.Count);
			if (TimestampPatternsListViewProxy.ItemsSource == null)
			{
				TimestampPatternsListViewProxy.ItemsSource = timestampPatterns;
				TimestampPatternsListViewProxy.ContextMenu = _timestampsListViewContextMenu;
			}
			TimestampPatternsListViewProxy.Refresh();
			TimestampPatternsListViewProxy.ItemContainerGenerator.StatusChanged += onTimestampPatternsItemContainerGeneratorStatusChanged;
			return Task.FromResult<bool>(false);
		}
		/// <summary>
		/// Same steps as the timestamp patterns, for the GUID pattern list and its own context
		/// menu.
		/// </summary>
		public Task DisplayGuidPatternsAsync(SortableCollection<IGuidPattern> guidPatterns)
		{
			if (guidPatterns == null)
			{
				return Task.FromResult<bool>(false);
			}
			GuidsHeaderProxy.Text = string.Format("PatternsCount_2", guidPatterns.Count);
			if (GuidPatternsListViewProxy.ItemsSource == null)
			{
				GuidPatternsListViewProxy.ItemsSource = guidPatterns;
				GuidPatternsListViewProxy.ContextMenu = _guidsListViewContextMenu;
			}
			GuidPatternsListViewProxy.Refresh();
			GuidPatternsListViewProxy.ItemContainerGenerator.StatusChanged += onGuidPatternsItemContainerGeneratorStatusChanged;
			return Task.FromResult<bool>(false);
		}
		/// <summary>
		/// The help states are refreshed after the text box is written, so they reflect the new
		/// filter text.
		/// </summary>
		public Task DisplayTextFilterAsync(string textFilter)
		{
			setFilterTextToTextBox(textFilter, true);
			UpdateShortcutHelpStates();
			return Task.FromResult<bool>(false);
		}
		/// <summary>
		/// Only mirrors the state on the toggle button; the list contents come through
		/// DisplayFavoritesAsync.
		/// </summary>
		public Task DisplayFavoritesFilterAsync(bool favoritesFilter)
		{
			FavoritesFilterToggleButtonProxy.IsChecked = favoritesFilter;
			return Task.FromResult<bool>(false);
		}
		/// <summary>
		/// Works only on the Favorites list; IndexOf gives -1 for a clip not in it, which clears
		/// the selection, and _lastSubIndex stores that same value.
		/// </summary>
		public void MakeClipVisible(IClip clip, DorsaTiaPage page)
		{
			FavoritesListViewProxy.SelectedIndex = FavoritesListViewProxy.Items.IndexOf(clip);
			_lastSubIndex = FavoritesListViewProxy.SelectedIndex;
		}

		/// <summary>
		/// Ctrl and Shift both press the Ctrl button; any other shortcut value does nothing.
		/// </summary>
		public void PressShortcut(DorsaTiaShortcut shortcut)
		{
			switch (shortcut)
			{
				case DorsaTiaShortcut.CtrlCtrlCtrl:
					{
						ShortcutCtrlCtrlCtrlButtonProxy.Press();
						break;
					}
				case DorsaTiaShortcut.CtrlCtrl:
					{
						ShortcutCtrlCtrlButtonProxy.Press();
						break;
					}
				case DorsaTiaShortcut.Ctrl:
				case DorsaTiaShortcut.Shift:
					{
						ShortcutCtrlButtonProxy.Press();
						break;
					}
			}
		}
		/// <summary>
		/// A repeated down event for a key already held returns early, so the button Down and help
		/// refresh run once per hold. Any other shortcut value skips the switch yet still presses
		/// the button down and refreshes help.
		/// </summary>
		public void DownShortcut(DorsaTiaShortcut shortcut)
		{
			switch (shortcut)
			{
				case DorsaTiaShortcut.Ctrl:
					{
						if (CtrlHoldDown)
						{
							return;
						}
						setCtrl(down: true);
						break;
					}
				case DorsaTiaShortcut.Shift:
					{
						if (ShiftHoldDown)
						{
							return;
						}
						setShift(down: true);
						break;
					}
			}
			ShortcutCtrlButtonProxy.Down();
			UpdateShortcutHelpStates();
		}
		/// <summary>
		/// Mirrors DownShortcut: a release for a key not held is ignored, and other values still
		/// release the button and refresh help.
		/// </summary>
		public void ReleaseShortcut(DorsaTiaShortcut shortcut)
		{
			switch (shortcut)
			{
				case DorsaTiaShortcut.Ctrl:
					{
						if (!CtrlHoldDown)
						{
							return;
						}
						setCtrl(down: false);
						break;
					}
				case DorsaTiaShortcut.Shift:
					{
						if (!ShiftHoldDown)
						{
							return;
						}
						setShift(down: false);
						break;
					}
			}
			ShortcutCtrlButtonProxy.Release();
			UpdateShortcutHelpStates();
		}

		public void DisplayActiveApp(string appName)
		{
			// Storing the name under a resource key lets elements bound to that key pick up the
			// new label.
			Resources["clipboardPastingTargetLabel"] = DorsaTiaExtensions.UppercaseFirst(appName);
			// A static flag, so it applies to every ClipListViewItem at once and is never cleared
			// here.
			CustomControls.ClipListViewItem.PastingTargetExists = true;
		}

		/// <summary>
		/// Each call starts a new named thread and passes force boxed as the thread argument to
		/// makeTopImpl.
		/// </summary>
		public void MakeTopInThread(bool force)
		{
			Thread thread = new Thread(makeTopImpl);
			thread.Name = "AdapterIndieMakeTop";
			thread.Start(force);
		}
		public void ReactOnDesktopChanged(bool showDesktop)
		{
			// On show-desktop the window is made topmost, the thread sleeps for 100
			// milliseconds, and it is then raised again on a background thread.
			if (showDesktop)
			{
				NativeMethods.MakeTopmost(WindowHandle);
				Thread.Sleep(100);
				MakeTopInThread(force: true);
			}
			else
			{
				// Leaving show-desktop restacks the window over the gadget window on a new thread,
				// and drops topmost unless stay-on-top is on.
				SyncZOrderInThread();
				if (!StayOnTopFlag)
				{
					NativeMethods.MakeNoTopmost(WindowHandle);
				}
			}
		}
		/// <summary>
		/// Places this window directly above GadgetWindowHandle in the z-order.
		/// </summary>
		public void SyncZOrder()
		{
			NativeMethods.MakeWindowOverWindow(WindowHandle, GadgetWindowHandle);
		}
		public void SyncZOrderInThread()
		{
			Thread thread = new Thread(SyncZOrder);
			thread.Name = "SyncZOrder";
			thread.Start();
		}
		/// <summary>
		/// Does nothing when the state is unchanged. Enabling it also resets SetAsTopCount to 0.
		/// Each branch writes a whole extended-style value rather than adding or removing one bit.
		/// </summary>
		public void MakeClickThrough(bool clickTransparent)
		{
			if (ClickThrough == clickTransparent)
			{
				return;
			}
			ClickThrough = clickTransparent;
			if (ClickThrough)
			{
				SetAsTopCount = 0;
				NativeMethods.SetWindowLong32(WindowHandle, NativeConstants.GWL_EXSTYLE, ClickThroughStyle);
			}
			else
			{
				NativeMethods.SetWindowLong32(WindowHandle, NativeConstants.GWL_EXSTYLE, NoClickThroughStyle);
			}
		}
		/// <summary>
		/// The flag and Topmost are set on every call, but the checkbox is touched only when it
		/// disagrees; a null IsChecked counts as unchecked, so false with a null box returns early.
		/// </summary>
		public void ApplyStayOnTop(bool stayOnTop)
		{
			StayOnTopFlag = stayOnTop;
			Topmost = stayOnTop;
			if (stayOnTop && StayOnTopCheckBoxProxy.IsChecked == true || !stayOnTop && (!StayOnTopCheckBoxProxy.IsChecked ?? true))
			{
				return;
			}
			// The flag is raised only around the programmatic assignment, so handlers that read it
			// can tell this change did not come from the user.
			IgnoreStayOnTopCheckBoxEvents = true;
			StayOnTopCheckBoxProxy.IsChecked = stayOnTop;
			IgnoreStayOnTopCheckBoxEvents = false;
		}
		#endregion
	}
}
