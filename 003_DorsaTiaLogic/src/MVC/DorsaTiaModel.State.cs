/*
 * Keeps the model's state and its simpler operations: injected services, cached settings, filter
 * values, the clip and pattern collections with their filtered copies, and one lock object per
 * kind of data. The constructor creates the serializer for the data folder and hands
 * TimestampPatterns to the clipboard manager. It also subscribes to the clipboard manager's
 * content event and the window manager's active-app event. Every view call goes through the
 * adapter set by SetDorsaTiaModelAdapter. Filtering rebuilds HistoryFiltered and FavoritesFiltered
 * from History and Favorites, or renumbers pattern hotkeys, and FilterCurrentPage picks which of
 * these runs from the current page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;

using DorsaTia.AppBase;
using DorsaTia.AppBase.Feedback;
using DorsaTia.Logic.Base;
using static DorsaTia.Logic.ControlsBase.FilterTimeBase;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        #region   F I E L D S

        /// <summary>
        /// Null until SetDorsaTiaModelAdapter runs; every view method below calls through it
        /// without a check, so the adapter must be set first.
        /// </summary>
        private IDorsaTiaModelAdapter _modelAdapter;
        private readonly IClipboardManager _clipboardObserver;
        private readonly IWindowManager lastActiveAppTracker;
        private readonly IKeyboardHook keyboardSimulator;
        private readonly IImageManager imageManager;
        private readonly IGoogleAnalyticsReporter appEventReporter;
        private readonly GuidGenerator guidGenerator = new GuidGenerator();
        private readonly DorsaTiaSerializer _dorsaTiaSerializer;
        /// <summary>
        /// Looks up the ModelStrings resources in the model's own assembly; the culture of each
        /// lookup decides which texts come back.
        /// </summary>
        private readonly ResourceManager _englishOrGermanResourceManager = new ResourceManager("DorsaTia.Logic.src.MVC.ModelStrings", typeof(DorsaTiaModel).Assembly);

        // Cached settings: auto monitoring, shortcuts help, stay on top, window mode.
        private bool _clipboardAutoMonitoring, _shortcutsHelpExpanded, _stayOnTop, _windowMode;
        /// <summary>
        /// Copy of the HistoryRecording setting, taken by LoadPreferencesAsync.
        /// </summary>
        private bool _isHistoryEnabled;
        /// <summary>
        /// Starts as History, the enum value 0, and drives page cycling and FilterCurrentPage.
        /// </summary>
        private DorsaTiaPage _currentPage;

        /// <summary>
        /// The four filter fields start at their inactive values, so IsAnyFilterIsActive is false
        /// until one of them changes.
        /// </summary>
        private string _TextFilter = string.Empty;
        private bool _FavoritesFilter;
        private ClipType _ClipTypeFilter = ClipType.All;
        private TimeFilterValues _TimeFilter = TimeFilterValues.All;

        /// <summary>
        /// _scrollToTopPrevented is a one-shot flag that ScrollListToTop reads and clears.
        /// </summary>
        private bool _isResettingAllFilters, _displayPinsWarning, _scrollToTopPrevented, HasSerializedHistoryBeenLoaded;
        private bool autoMonitorTaskPending, skipFilterResetOnNextClip, switchInProgress, pasteInProgress;

        private readonly ICollection<IClip> _HaveToRemoveInstances = new List<IClip>();
        private readonly Random _random = new Random();
        private readonly IList<string> _randomUsages = new List<string>();
        private readonly ICollection<string> favoriteImageGuids = new List<string>();
        private readonly ICollection<string> _imageGuids = new List<string>();

        private readonly object _historyLockObject = new object();
        private readonly object _favoritesLockObject = new object();
        private readonly object _timeStampsLockObject = new object();
        private readonly object _guidPatternsLockObject = new object();
        private readonly object _metaDataLockObject = new object();

        #endregion

        #region   C O N S T R U C T O R

        /// <summary>
        /// The serializer keeps history, favorites, patterns and metadata in dataFolder. Clipboard
        /// changes reach the model through the clipboard manager's event.
        /// </summary>
        public DorsaTiaModel(IDorsaTiaSettings dorsaTiaSettings, IClipboardManager clipboardManager, IWindowManager windowManager, IKeyboardHook keyboardHook, IImageManager imageManager, IGoogleAnalyticsReporter appEventReporter, string dataFolder)
        {
            DorsaTiaSettings = dorsaTiaSettings;
            _clipboardObserver = clipboardManager;
            lastActiveAppTracker = windowManager;
            keyboardSimulator = keyboardHook;
            this.imageManager = imageManager;
            this.appEventReporter = appEventReporter;
            _dorsaTiaSerializer = new DorsaTiaSerializer(dataFolder);

            // Gives the clipboard manager the model's timestamp pattern collection at
            // construction.
            _clipboardObserver.RegisteredTimestampPatterns = TimestampPatterns;
            // The async lambda returns to the event raiser at its first incomplete await, so the
            // manager does not wait for the clip to be processed.
            _clipboardObserver.ClipboardContentChanged += async (sender, e) => await OnAutoMonitorClipboardChanged(e);
            lastActiveAppTracker.ActiveAppChanged += _dorsaTiaApp_OnDetectedActive;
        }

        #endregion

        #region   P R O P E R T I E S

        public IDorsaTiaSettings DorsaTiaSettings { get; private set; }

        /// <summary>
        /// Holds at most one clip, the current clipboard content.
        /// </summary>
        public ICurrentClipWrapperCollection<IClip> CurrentClipboard { get; } = new CurrentClipWrapperCollection<IClip>();

        public IReversedQueue<IClip> History { get; } = new ReversedQueue<IClip>();

        /// <summary>
        /// Rebuilt from History by FilterHistory; HistoryUnfilteredCount reads History, not this
        /// list.
        /// </summary>
        public IReversedQueue<IClip> HistoryFiltered { get; } = new ReversedQueue<IClip>();

        public int HistoryUnfilteredCount
        {
            get { return History.Count; }
        }

        public ClipType ClipTypeFilter
        {
            get { return _ClipTypeFilter; }
        }

        public string TextFilter
        {
            get { return _TextFilter; }
        }

        public SortableCollection<IClip> Favorites { get; } = new SortableCollection<IClip>();

        /// <summary>
        /// Rebuilt from Favorites by FilterFavorites.
        /// </summary>
        public SortableCollection<IClip> FavoritesFiltered { get; } = new SortableCollection<IClip>();

        public int FavoritesUnfilteredCount
        {
            get { return Favorites.Count; }
        }

        public bool FavoritesFilter
        {
            get { return _FavoritesFilter; }
        }

        public TimeFilterValues TimeFilter
        {
            get { return _TimeFilter; }
        }

        public SortableCollection<ITimestampPattern> TimestampPatterns { get; } = new SortableCollection<ITimestampPattern>();

        public SortableCollection<IGuidPattern> GuidPatterns { get; } = new SortableCollection<IGuidPattern>();

        public MetaData MetaData { get; private set; }

        /// <summary>
        /// The GUIDs of all images still shown: history, favorites and the current clip.
        /// </summary>
        private List<string> usedImageGuids
        {
            // Keeps only ClipImage entries; an image in both history and favorites contributes its
            // GUID twice, since the list is not made distinct.
            get { return History.Concat(Favorites).Concat(CurrentClipboard).OfType<ClipImage>().Select(clip => clip.Content.Guid).ToList(); }
        }

        /// <summary>
        /// Both limit messages come from GetLimitationString, keyed by page.
        /// </summary>
        private string timestampLimitMessage
        {
            get { return GetLimitationString(DorsaTiaPage.Timestamps); }
        }

        private string guidLimitMessage
        {
            get { return GetLimitationString(DorsaTiaPage.Guids); }
        }

        #endregion

        #region   V I E W S

        public void SetDorsaTiaModelAdapter(IDorsaTiaModelAdapter adapter)
        {
            _modelAdapter = adapter;
        }

        public Task ShowViewsAsync(DorsaTiaPage page)
        {
            return _modelAdapter.ViewsShowAsync(page);
        }

        public Task HideViewsAsync()
        {
            _modelAdapter.ViewsHide();
            // The hide is synchronous; FromResult only hands back a finished task.
            return Task.FromResult(false);
        }

        public void MinimizeViews()
        {
            _modelAdapter.ViewsMinimize();
        }

        public void ToggleViews()
        {
            // The returned task is not awaited, so ToggleViews returns before the toggle ends.
            _modelAdapter.ViewsToggleAsync();
        }

        /// <summary>
        /// A clip taken over with PreventScrollToTop skips the next scroll only.
        /// </summary>
        public void ScrollListToTop()
        {
            if (_scrollToTopPrevented)
            {
                _scrollToTopPrevented = false;
                return;
            }
            _modelAdapter.ViewsScrollListToTop();
        }

        /// <summary>
        /// The pages History, Favorites, Timestamps and Guids follow each other in a circle.
        /// </summary>
        public Task GoToNextPageAsync()
        {
            // Example: from Guids (3), (3 + 1) % 4 gives History (0); from None (-1) it also gives
            // History.
            return SwitchToPageAsync((DorsaTiaPage)(((int)_currentPage + 1) % 4));
        }

        public Task GoToPreviousPageAsync()
        {
            // Adding 3 instead of subtracting 1 keeps the dividend non-negative for pages 0 to 3,
            // because C# % keeps the dividend's sign; from History (0), 3 % 4 gives Guids (3).
            return SwitchToPageAsync((DorsaTiaPage)(((int)_currentPage + 3) % 4));
        }

        #endregion

        #region   S E T T I N G S

        public void SwitchClipboardMonitoring(bool on)
        {
            // The switch task is not awaited, so the method returns before the switch completes.
            _clipboardObserver.SwitchAsync(on);
        }

        public void ToggleClipboardAutoMonitoring()
        {
            // Flips the stored setting, not the cached _clipboardAutoMonitoring field.
            SetClipboardAutoMonitoring(!DorsaTiaSettings.ClipboardAutoMonitoring);
        }

        public void ToggleHistoryRecording()
        {
            SetHistoryRecording(!DorsaTiaSettings.HistoryRecording);
        }

        private Task LoadPreferencesAsync()
        {
            // Copies the settings into the cached fields; callers get an already completed task.
            _clipboardAutoMonitoring = DorsaTiaSettings.ClipboardAutoMonitoring;
            _isHistoryEnabled = DorsaTiaSettings.HistoryRecording;
            _shortcutsHelpExpanded = DorsaTiaSettings.ShortcutsHelpExpanded;
            _stayOnTop = DorsaTiaSettings.StayOnTop;
            _windowMode = DorsaTiaSettings.WindowMode;
            return Task.FromResult(false);
        }

        private Task SavePreferencesAsync()
        {
            // Persisting is left to the settings object's Save.
            DorsaTiaSettings.Save();
            return Task.FromResult(false);
        }

        #endregion

        #region   F I L T E R S

        public void FilterHistory()
        {
            // History enumerates newest first and Add appends at the oldest end, so the filtered
            // list keeps the newest-first order; clearing first leaves no stale match behind.
            HistoryFiltered.Clear();
            foreach (var clip in History.Where(DisplayAllClips))
                HistoryFiltered.Add(clip);
        }

        public void FilterFavorites()
        {
            FavoritesFiltered.Clear();
            // The clear raises a reset on the observable list, and each Add then raises its own
            // collection change.
            foreach (var clip in Favorites.Where(DisplaySearchInTypedText))
                FavoritesFiltered.Add(clip);
        }

        /// <summary>
        /// Patterns are not filtered; they are numbered for the numeric hotkeys, the first one 1.
        /// </summary>
        public void FilterTimestampPatterns()
        {
            // Example: three patterns get hotkeys 1, 2 and 3 in collection order, so reordering or
            // removing a pattern needs this to run again.
            for (int i = 0; i < TimestampPatterns.Count; i++)
                TimestampPatterns[i].NumericHotkey = i + 1;
        }

        public void FilterGuidPatterns()
        {
            for (int i = 0; i < GuidPatterns.Count; i++)
                GuidPatterns[i].NumericHotkey = i + 1;
        }

        public void FilterCurrentPage()
        {
            // Only pages 0 to 3 trigger filtering; aliases such as Clips or Folders share those
            // values, and None or Unchanged do nothing.
            switch (_currentPage)
            {
                case DorsaTiaPage.History:
                    FilterHistory();
                    break;
                case DorsaTiaPage.Favorites:
                    FilterFavorites();
                    break;
                case DorsaTiaPage.Timestamps:
                    FilterTimestampPatterns();
                    break;
                case DorsaTiaPage.Guids:
                    FilterGuidPatterns();
                    break;
            }
        }

        private bool IsTextFilterSet()
        {
            // Null and empty both count as no text filter.
            return !string.IsNullOrEmpty(_TextFilter);
        }

        private bool IsTimeFilterSet()
        {
            return _TimeFilter != TimeFilterValues.All;
        }

        private bool IsClipTypeFilterIsActive()
        {
            return _ClipTypeFilter != ClipType.All;
        }

        private bool IsFavoritesFilterIsActive()
        {
            return _FavoritesFilter;
        }

        private bool IsAnyFilterIsActive()
        {
            // True when any one of the four filters differs from its starting value.
            return IsTextFilterSet() || IsTimeFilterSet() || IsClipTypeFilterIsActive() || IsFavoritesFilterIsActive();
        }

        #endregion

        #region   H I S T O R Y   A N D   F A V O R I T E S

        /// <summary>
        /// The history entry equal to the clip that shows a favorite star, or null.
        /// </summary>
        private IClip FavoriteStarShown(IClip clip, IReversedQueue<IClip> history)
        {
            // History enumerates newest first, so the newest matching entry wins.
            return history.FirstOrDefault(c => c.FavoriteStarShown && c.IsEqualTo(clip));
        }

        private void RemoveFromAndDisplayFavorites(IClip clip, int index)
        {
            // The index counts in Favorites order; the display call is not awaited.
            Favorites.RemoveAt(index);
            _modelAdapter.ViewsDisplayFavoritesAsync();
        }

        /// <summary>
        /// The index counts from the oldest entry, as ForEachObjectWithIndex gives it.
        /// </summary>
        private void RemoveFromAndDisplayHistory(IClip clip, int index)
        {
            // Example: with three entries, index 0 removes the oldest and index 2 the newest; the
            // display call is not awaited.
            History.RemoveAt(index);
            _modelAdapter.ViewsDisplayHistoryAsync();
        }

        #endregion
    }
}
