/*
 * Declares the model side of the MVC trio, which holds the current clipboard, the history,
 * favorites, timestamp patterns and GUID patterns, plus the filter state applied to history and
 * favorites. The model holds no view reference here: it receives an IDorsaTiaModelAdapter through
 * SetDorsaTiaModelAdapter and reaches every window through that adapter. Filter values are exposed
 * read-only, so code outside the model changes them through the Set and Reset methods further
 * down. Most operations return Task because they end up awaiting adapter calls that redraw views.
 */
using DorsaTia.AppBase;
using DorsaTia.Logic.Base;
using static DorsaTia.Logic.ControlsBase.FilterTimeBase;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorsaTia.Logic.MVC
	{
	public interface IDorsaTiaModel
		{
		IDorsaTiaSettings DorsaTiaSettings { get; }

		ICurrentClipWrapperCollection<IClip> CurrentClipboard { get; }

		/// <summary>
		/// History and HistoryFiltered are separate queues. HistoryUnfilteredCount travels
		/// alongside the filtered one, so a view can be given both the visible subset and the full
		/// size without the unfiltered queue.
		/// </summary>
		IReversedQueue<IClip> History { get; }
		IReversedQueue<IClip> HistoryFiltered { get; }
		int HistoryUnfilteredCount { get; }
		ClipType ClipTypeFilter { get; }
		string TextFilter { get; }

		/// <summary>
		/// Favorites mirror the history layout: a full collection, a filtered copy and its
		/// unfiltered count. TimestampPatterns and GuidPatterns below have no filtered copy.
		/// </summary>
		SortableCollection<IClip> Favorites { get; }
		SortableCollection<IClip> FavoritesFiltered { get; }
		int FavoritesUnfilteredCount { get; }
		bool FavoritesFilter { get; }
		/// <summary>
		/// TimeFilterValues is reached through the static import of FilterTimeBase.
		/// </summary>
		TimeFilterValues TimeFilter { get; }

		SortableCollection<ITimestampPattern> TimestampPatterns { get; }

		SortableCollection<IGuidPattern> GuidPatterns { get; }

		/// <summary>
		/// The adapter is the model's only route to the views, so it has to be set before any call
		/// that shows, refreshes or asks the views anything.
		/// </summary>
		void SetDorsaTiaModelAdapter(IDorsaTiaModelAdapter adapter);

		Task ShowViewsAsync(DorsaTiaPage page);
		Task HideViewsAsync();
		Task HideOrDeactivateViewsAsync();
		Task RefreshAsync(List<DorsaTiaPage> pages);
		void MinimizeViews();
		void ToggleViews();
		void SwitchClipboardMonitoring(bool on);
		void ToggleClipboardAutoMonitoring();
		void ToggleHistoryRecording();

		void FilterHistory();
		void FilterFavorites();
		void FilterTimestampPatterns();
		void FilterGuidPatterns();
		void FilterCurrentPage();

		/// <summary>
		/// allowAuto defaults to false, so callers have to opt in explicitly.
		/// </summary>
		Task WriteToClipboardAsync(IClip clip, CurrentClipboardSource clipSource, bool allowAuto = false);
		Task WriteToClipboardAndPasteItAsync(IClip clip, CurrentClipboardSource clipSource, bool allowAuto = false);

		Task ReadFromClipboardAndFireAsync(bool allowAuto = false);

		Task PasteCurrentClipboardAsync();
		Task PasteClipAsync(IClip clip, CurrentClipboardSource clipSource);

		void ScrollListToTop();
		Task SwitchToPageAsync(DorsaTiaPage page);
		Task GoToNextPageAsync();
		Task GoToPreviousPageAsync();

		Task ClearCurrentClipboardAsync();
		Task DeleteHistoryClipsAsync(ICollection<IClip> clips);

		Task EditCurrentClipAsync(IClip clip);
		Task EditHistoryClipAsync(IClip clip);
		Task EditFavoriteClipAsync(IClip clip);
		Task TogglePinAsync(IClip clip);
		Task ToggleFavoriteClipAsync(IClip clip);
		Task DeleteFavoriteClipsAsync(ICollection<IClip> clips);

		Task TimestampShouldBeCurrentClipboardAsync(ITimestampPattern timestampPattern);
		Task TimestampShouldBePastedAsync(ITimestampPattern timestampPattern);
		Task TimestampShouldBeCurrentClipboardAndPastedAsync(ITimestampPattern timestampPattern);
		/// <summary>
		/// Returns a message string, and IsLimitationReached and GetLimitationString below give the
		/// same kind of check keyed by page. The adapter's ViewsDisplayLimitationAsync takes such a
		/// string to show it.
		/// </summary>
		string CheckTimestampPatternsLimitation();
		Task AddTimestampPatternAsync(ITimestampPattern timestampPattern);
		Task RemoveTimestampPatternAsync(ITimestampPattern timestampPattern);
		Task DeleteTimestampPatternsAsync(ICollection<ITimestampPattern> timestampPatterns);

		string CheckGuidPatternsLimitation();
		Task AddGuidPatternAsync(IGuidPattern guidPattern);
		Task DeleteGuidPatternsAsync(ICollection<IGuidPattern> guidPatterns);
		Task RemoveGuidPatternAsync(IGuidPattern guidPattern);
		Task GuidShouldBeCurrentClipboardAsync(IGuidPattern guidPattern);
		Task GuidShouldBePastedAsync(IGuidPattern guidPattern);
		Task GuidShouldBeCurrentClipboardAndPastedAsync(IGuidPattern guidPattern);

		/// <summary>
		/// Each Reset method returns a bool. The refreshViews argument on the single-filter resets
		/// decides whether that call also updates the views, while ResetAllFiltersAsync takes no
		/// such flag.
		/// </summary>
		Task<bool> ResetAllFiltersAsync();

		Task SetTextFilterAsync(string textFilter);

		Task<bool> ResetTextFilterAsync(bool refreshViews);

		Task SetFavoritesFilterAsync();

		Task<bool> ResetFavoritesFilterAsync(bool refreshViews);

		Task SetClipTypeFilterAsync(ClipType clipType);

		Task<bool> ResetClipTypeFilterAsync(bool refreshViews);

		Task SetTimeFilterAsync(TimeFilterValues timeFilter);

		Task<bool> ResetTimeFilterAsync(bool refreshViews);

		Task SaveAsync();
		Task LoadAsync();

		/// <summary>
		/// Each Set method here takes the new value as an argument. It pairs with an argument-free
		/// Apply method below and with an adapter ViewsApply method that takes the value again.
		/// </summary>
		void SetStayOnTop(bool stayOnTop);
		void SetWindowMode(bool standard);
		void SetShortcutsHelpExpanded(bool expanded);
		void SetClipboardAutoMonitoring(bool yes);
		void SetHistoryRecording(bool yes);
		void ApplyDefaultValues();
		/// <summary>
		/// The Apply methods take no argument. The value they push to the views must come from
		/// state the model already holds, such as DorsaTiaSettings.
		/// </summary>
		void ApplyStayOnTop();
		void ApplyWindowMode();
		void ApplyShortcutsHelpExpanded();
		void ApplyClipboardAutoMonitoring();
		void ApplyHistoryRecording();

		/// <summary>
		/// Map a number from a hotkey to an item in the clip, timestamp or GUID collections
		/// respectively.
		/// </summary>
		IClip NumericHotKeyToClip(int numericHotkey);
		ITimestampPattern NumericHotKeyToTimestampPattern(int numericHotkey);
		IGuidPattern NumericHotKeyToGuidPattern(int numericHotkey);

		Task GenerateGuidAsync();
		Task GenerateCustomGuidAsync(IGuidPattern pattern);

		/// <summary>
		/// The page argument selects which collection the limit is checked for.
		/// </summary>
		bool IsLimitationReached(DorsaTiaPage collectionPage);
		string GetLimitationString(DorsaTiaPage collectionPage);

		Task ClearHistoryAsync();
		Task ClearFavoritesAsync();
		Task ClearTimestampsAsync();
		Task ClearGuidPatternsAsync();

		Task DisplayTimeSavedAsync();
		void DeleteUnusedImageFilesAsync();
		}
	}
