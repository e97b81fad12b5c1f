/*
 * Manages the model's clip history, persistence, timestamp pasting, page switching and the display
 * of tips and usage figures. When a clip becomes current, the clip that was current before it
 * moves into History. Each save method copies its collection while holding that collection's lock,
 * then awaits the serializer after the lock is released. C# does not allow await inside a lock,
 * and the copy keeps serialization off the live collection. Loading runs all five stores
 * concurrently. The condition methods at the end are predicates over the active filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;
using static DorsaTia.Logic.ControlsBase.FilterTimeBase;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;
using DorsaTia.AppBase;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        #region Events Methods

        /// <summary>
        /// Makes clip current and moves the previously current clip into History. Returns true only
        /// when that previous clip was added. When there is no real previous clip, it returns
        /// whether a stale history entry was removed. It returns false for a null clip, a clip that
        /// is already current, or disabled history. The current clip is updated before the history
        /// check, so even with history disabled the clip becomes current and its non-prioritized
        /// duplicate is removed.
        /// </summary>
        private async Task<bool> TryAddToHistory(IClip clip)
        {
            if (clip == null || IsCurrentClip(clip))
                return false;

            var previousClip = CurrentClipboard.CurrentClip;
            UpdateCurrentClip(clip);

            var isInHistory = History.Contains(clip);
            if (isInHistory)
            {
                // A clip already in History may carry a user description that a fresh copy lacks.
                // The description is cloned from the history copy so the two clips do not share
                // the same instance.
                var historyClip = History.GetClone(clip);
                if (!StringDorsaTia.IsNullOrEmpty(historyClip.Description))
                    clip.Description = (StringDorsaTia)await historyClip.Description.CloneAsync();
            }

            var isPrioritized = History.IsPrioritized(clip);
            // Both operands are already plain bools, so the non-short-circuit & gives the same
            // result as &&. A prioritized clip keeps its place in History and is not removed.
            var removedFromHistory = isInHistory & !isPrioritized;
            if (removedFromHistory)
                History.Remove(clip);

            if (!_isHistoryEnabled)
                return false;

            // For example, on the first copy after startup previousClip is null. The result then
            // only reports whether History lost an entry. Meta clips are never pushed into
            // History.
            if (previousClip == null || previousClip.IsMetaClip)
                return removedFromHistory;

            AddToHistory(previousClip);
            return true;
        }

        private async Task SaveHistoryAsync()
        {
            ReversedQueue<Clip> autoSavedClipboard;

            // The current clip is added before the History items, so it is serialized along with
            // them as part of the saved history.
            lock (_historyLockObject)
            {
                autoSavedClipboard = new ReversedQueue<Clip>();

                if (CurrentClipboard.CurrentClip != null && !CurrentClipboard.CurrentClip.IsMetaClip)
                    autoSavedClipboard.Add(CurrentClipboard.CurrentClip as Clip);
                foreach (var clipboardCurrentClip in History)
                    autoSavedClipboard.Add(clipboardCurrentClip as Clip);

            }

            await _dorsaTiaSerializer.SerializeAsync(autoSavedClipboard, FileName.DorsaTia);
        }

        private async Task SimultaneousHistoryDeserializationAsync()
        {
            // The five loads run concurrently. The awaited WhenAll finishes only after every load
            // has ended, and it rethrows if any of them faulted.
            await Task.WhenAll(LoadHistoryAsync(), LoadFavoritesAsync(), LoadTimestampPatternsAsync(),
               LoadGuidPatternsAsync(), LoadMetaDataAsync());
        }

        private async Task SaveFavoritesAsync()
        {
            SortableCollection<Clip> autoSavedFavorites;

            lock (_favoritesLockObject)
            {
                autoSavedFavorites = new SortableCollection<Clip>();
                foreach (var favorite in Favorites)
                    autoSavedFavorites.Add(favorite as Clip);
            }

            await _dorsaTiaSerializer.SerializeAsync(autoSavedFavorites, FileName.DorsaTiaFavourites);
        }

        private async Task SaveTimestampPatternsAsync()
        {
            var autoSavedTimestampPattern = new SortableCollection<TimestampPattern>();

            lock (_timeStampsLockObject)
            {
                foreach (var pattern in TimestampPatterns)
                    autoSavedTimestampPattern.Add(pattern as TimestampPattern);

            }

            await _dorsaTiaSerializer.SerializeAsync(autoSavedTimestampPattern, FileName.DorsaTiaTimestampPatterns);
        }

        private async Task SaveGuidPatternsAsync()
        {
            SortableCollection<GuidPattern> autoSavedGuidPattern;

            lock (_guidPatternsLockObject)
            {
                autoSavedGuidPattern = new SortableCollection<GuidPattern>();
                foreach (var pattern in GuidPatterns)
                    autoSavedGuidPattern.Add(pattern as GuidPattern);
            }

            await _dorsaTiaSerializer.SerializeAsync(autoSavedGuidPattern, FileName.DorsaTiaGuidPatterns);
        }

        /// <summary>
        /// The lock covers only starting the call; the returned task completes when the file is
        /// written.
        /// </summary>
        private Task SerializeMetaDataAsync()
        {
            lock (_metaDataLockObject)
            {
                return _dorsaTiaSerializer.SerializeAsync(MetaData, FileName.DorsaTiaMetaData);
            }
        }

        private async Task Return2DefaultOperationAsync()
        {
            // MetaData is loaded on demand. The null-conditional call still covers a load that
            // leaves it null, and in that case the counters are simply not increased.
            if (MetaData == null)
                await LoadMetaDataAsync();
            MetaData?.IncreaseCountersForTimeSavingOperation();

            // The counters are persisted before the saved time is displayed.
            await SerializeMetaDataAsync();
            await DisplayTimeSavedAsync();
        }

        private async Task OpenPinsPageWarningAsync()
        {
            // Nothing happens while a filter reset is already running or while the pins warning
            // flag is set. This stops the reset from being started again.
            if (_isResettingAllFilters || _displayPinsWarning)
                return;

            await ResetAllFiltersAsync();
            // The list is scrolled to the top before the views are hidden, so it opens at the top
            // the next time it is shown.
            _modelAdapter.ViewsScrollListToTop();

            _modelAdapter.ViewsHide();
        }

        private async Task PasteTimestampAsync(ITimestampPattern timestampPattern)
        {
            // The timestamp is built from the pattern at the moment of the call and wrapped as a
            // Unicode text clip. This method writes the clip to the clipboard and pastes it, while
            // TimestampShouldBeCurrentClipboardAsync below only writes it.
            var timestamp = Timestamper.CreateTimeStamp(timestampPattern.Pattern);
            IClip clip = new ClipTimestamp(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(timestamp), null);
            await WriteToClipboardAndPasteItAsync(clip, CurrentClipboardSource.Timestamps, false);
        }

        public async Task TimestampShouldBeCurrentClipboardAsync(ITimestampPattern timestampPattern)
        {
            var timestamp = Timestamper.CreateTimeStamp(timestampPattern.Pattern);
            IClip clip = new ClipTimestamp(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(timestamp), null);
            await WriteToClipboardAsync(clip, CurrentClipboardSource.Timestamps, false);
        }
        #endregion

        #region Settings Methods

        public async Task SwitchToPageAsync(DorsaTiaPage dorsaTiaPage)
        {
            // Unchanged acts as a no-op request: no state changes, no views are updated and
            // nothing is reported.
            if (dorsaTiaPage == DorsaTiaPage.Unchanged)
                return;

            // The page field is set before the views switch, so the page they display and the
            // recorded page agree.
            _currentPage = dorsaTiaPage;
            _modelAdapter.ViewsSwitchToPage(dorsaTiaPage);
            await _modelAdapter.ViewsDisplayCurrentPageAsync();
            appEventReporter.ReportPage(dorsaTiaPage.ToString());
        }
        #endregion

        #region Logic Methods

        private void DisplayRandomUsage()
        {
            // Random.Next treats its upper bound as exclusive, so this yields 0 to 3, one value
            // for each case below.
            var random = _random.Next(0, 4);

            switch (random)
            {
                //time saved
                case 0:
                    // Nothing is shown while MetaData is not loaded, as in DisplayTimeSavedAsync.
                    if (MetaData != null)
                        _modelAdapter.ViewsDisplayRandomUsage(MetaData.TimeSaved, "Seconds saved with VuTyper",
                            "Seconds saved with VuTyper");
                    break;
                //clip copies
                case 1:
                    _modelAdapter.ViewsDisplayRandomUsage(History.Count.ToString(), "Total Clips displayed",
                        "Total Clips displayed");
                    break;
                //pins
                case 2:
                    _modelAdapter.ViewsDisplayRandomUsage(Favorites.Count.ToString(), "Pins created", "Pins created");
                    break;
                //timestamps
                case 3:
                    // When no timestamp formats exist, a notification about keyboard shortcuts is
                    // shown instead of a count of zero.
                    var timestampCount = TimestampPatterns.Count;
                    if (timestampCount > 0)
                        _modelAdapter.ViewsDisplayRandomUsage(timestampCount.ToString(),
                            "Timestamp formats created", "Timestamp formats created");
                    else
                        _modelAdapter.ViewsNotifyMessage("New Keyboard Shortcut",
                            "VuTyper works better with Keyboard Shortcuts, go to Settings to try it out.");
                    break;
            }
        }

        private void DisplayRandomTip()
        {
            var randomTip = GetRandomTip();
            _modelAdapter.ViewsNotifyMessage(randomTip, randomTip);
        }

        private string GetRandomTip()
        {
            // Next(0, Count) always gives a valid index when the list has items. With zero items
            // it returns 0, and the indexer then throws.
            var random = _random.Next(0, _randomUsages.Count);
            return _randomUsages[random];
        }

        #endregion

        #region Event Methods

        private void _dorsaTiaApp_OnDetectedActive(object sender, ActiveAppChangedEventArgs e)
        {
            // Each detected active-app change shows the window name reported by the event.
            _modelAdapter.ViewsDisplayActiveApp(e.WindowName);
        }

        private void _dorsaTiaApp_OnDetectedWindowsChanged(object sender, EventArgs e)
        {
            // A change in windows shows one random tip and no usage figure.
            DisplayRandomTip();
        }

        #endregion

        #region Condition Methods

        private bool DisplayAllClips(IClip clip)
        {
            // A clip is shown only if it passes all four filters. Evaluation stops at the first
            // filter the clip fails.
            return clip.CorrespondsToFavoritesFilter(FavoritesFilter)
                && clip.CorrespondsToTypeFilter(ClipTypeFilter)
                && clip.CorrespondsToTimeFilter(TimeFilter)
                && clip.CorrespondsToTextFilter(TextFilter);

        }

        private bool DisplaySearchInTypedText(IClip clip)
        {
            // Same as DisplayAllClips except that the favorites filter is not applied.
            return clip.CorrespondsToTypeFilter(ClipTypeFilter)
                && clip.CorrespondsToTimeFilter(TimeFilter)
                && clip.CorrespondsToTextFilter(TextFilter);
        }

        private static bool ActivePatterns(IGuidPattern guid)
        {
            // Only non-custom GUID patterns count as active.
            return guid.Pattern != GuidProvider.PatternCustom;
        }

        #endregion
    }
}
