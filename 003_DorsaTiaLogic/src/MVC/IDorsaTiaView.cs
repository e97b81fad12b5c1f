/*
 * Declares one window's contract. It covers native window control (handle, z-order, click-through,
 * gadget hosting, desktop changes), page rendering from collections passed in as arguments, filter
 * and shortcut display, and synchronous deletion prompts. A view learns nothing from the model
 * directly. The adapter calls these methods with the data, and the view answers back only through
 * its IDorsaTiaViewAdapter or the ViewClosed event.
 */
using DorsaTia.Logic.Base;
using static DorsaTia.Logic.ControlsBase.FilterTimeBase;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorsaTia.Logic.MVC
	{
	/// <summary>
	/// One window. It has no model reference; its data arrives only as method arguments, and its
	/// only link back is the adapter set by SetDorsaTiaViewAdapter.
	/// </summary>
	public interface IDorsaTiaView
		{
		/// <summary>
		/// ViewClosed is the only event here. It is the way a closing window becomes known to
		/// whoever holds it in a list.
		/// </summary>
		event EventHandler ViewClosed;
		/// <summary>
		/// WindowHandle is a native handle. MakeGadgetHosted below takes another window's handle to
		/// attach to.
		/// </summary>
		IntPtr WindowHandle { get; }
		int TopBarHeight { get; }
		bool IsActiveWindow { get; }

		void SetDorsaTiaViewAdapter(IDorsaTiaViewAdapter adapter);

		Task ShowViewAsync(DorsaTiaPage page);
		void HideView();
		/// <summary>
		/// Returns Task here, while the adapter's ViewsBringToFront is void.
		/// </summary>
		Task BringToFrontAsync(DorsaTiaPage page);
		void Minimize();
		void ToggleMinimize();
		Task ToggleDeactivateAsync(DorsaTiaPage page);
		void CloseView();
		/// <summary>
		/// This group, CloseView and AnimateToPage below have no Views counterpart on the adapter.
		/// </summary>
		void Set2D3DSwitcherVisibility(bool visible);
		void MakeGadgetHosted(IntPtr gadgetWindowHandle);
		void MakeClickThrough(bool clickTransparent);
		void MakeTopInThread(bool force);
		void ReactOnDesktopChanged(bool showDesktop);
		void SyncZOrderInThread();

		void DisplayClipboardAutoMonitoringState(bool active);
		void DisplayHistoryRecordingState(bool active);

		/// <summary>
		/// Receives every collection at once, so the view can render whichever page it currently
		/// shows. Only the filtered history and favorites come with unfiltered counts, because
		/// timestamp and GUID patterns have no filtered copy in the model.
		/// </summary>
		Task DisplayCurrentPageAsync(ICurrentClipWrapperCollection<IClip> currentClipboard, IReversedQueue<IClip> historyFiltered, int historyUnfilteredCount, SortableCollection<IClip> favoritesFiltered, int favoritesUnfilteredCount, SortableCollection<ITimestampPattern> timestampPatterns, SortableCollection<IGuidPattern> guidPatterns);
		Task DisplayCurrentClipAsync(ICurrentClipWrapperCollection<IClip> currentClipboard);

		Task DisplayHistoryAsync(IReversedQueue<IClip> historyFiltered, int unfilteredCount);
		Task DisplayFavoritesAsync(SortableCollection<IClip> favoritesFiltered, int unfilteredCount);
		Task DisplayTimestampPatternsAsync(SortableCollection<ITimestampPattern> timestampPatterns);
		Task DisplayGuidPatternsAsync(SortableCollection<IGuidPattern> guidPatterns);

		void ScrollListToTop();
		void SwitchToPage(DorsaTiaPage page);
		void AnimateToPage(DorsaTiaPage page);

		void MakeClipVisible(IClip clip, DorsaTiaPage page);

		Task DisplayTextFilterAsync(string textFilter);
		Task DisplayFavoritesFilterAsync(bool favoritesFilter);
		Task DisplayClipTypeFilterAsync(ClipType clipType);
		Task DisplayTimeFilterAsync(TimeFilterValues timeFilter);

		Task SignalAnyFilterIsActive(bool active);

		void PressShortcut(DorsaTiaShortcut shortcut);
		void DownShortcut(DorsaTiaShortcut shortcut);
		void ReleaseShortcut(DorsaTiaShortcut shortcut);

		void DisplayActiveApp(string appName);

		void ApplyStayOnTop(bool stayOnTop);
		void ApplyWindowMode(bool standardWindowMode);
		void ApplyShortcutsHelpExpanded(bool expanded);

		Task DisplayTimeSavedAsync(string timeSaved);
		/// <summary>
		/// The first string is the value the adapter calls timeSavedPreview.
		/// </summary>
		void DisplayRandomUsage(string numericValue, string messageShort, string messageLong);
		void NotifyMessage(string messageShort, string messageLong);
		Task ShowEditClipFormAsync(IClip clip);

		/// <summary>
		/// These block until the user answers, returning the choice as a bool rather than a Task.
		/// </summary>
		bool UserConfirmedDeletionOfHistoryClips(ICollection<IClip> clips, bool filtered);
		bool UserConfirmedDeletionOfFavorites(ICollection<IClip> favorites);
		bool UserConfirmedDeletionOfTimestampPatterns(ICollection<ITimestampPattern> timestampPatterns);
		bool UserConfirmedDeletionOfGuidPatterns(ICollection<IGuidPattern> guidPatterns);
		Task DisplayLimitationAsync(string message);
		}
	}
