/*
 * Runs the model side of a clipboard tool: it turns timestamp and GUID patterns into clipboard
 * text and pastes it, switches list filters, applies stored settings, maps numeric hotkeys to
 * clips or patterns, enforces size limits and keeps favorite flags on history clips in step with
 * the Favorites collection. Most public methods change shared state (the History, Favorites,
 * TimestampPatterns and GuidPatterns collections, the filter fields or DorsaTiaSettings), then ask
 * _modelAdapter to redraw the views, and then save the affected data. Private helpers keep the
 * IsFavorite and FavoriteStarShown flags on history entries consistent with Favorites membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorsaTia.AppBase;
using DorsaTia.AppBase.Feedback;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.ControlsBase;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        #region   P U B L I C

        #region   M E T H O D S


        public async Task TimestampShouldBePastedAsync(ITimestampPattern timestampPattern)
        {
            // The pattern argument is not read here; whatever is already on the clipboard is
            // pasted, after which the saved time is shown.
            await PasteCurrentClipboardAsync();
            await DisplayTimeSavedAsync();
        }


        public async Task TimestampShouldBeCurrentClipboardAndPastedAsync(ITimestampPattern timestampPattern)
        {
            // A null pattern makes the call do nothing.
            if (timestampPattern == null)
                return;
            var clipResult = timestampPattern.CreateClip();
            // When the pattern yields no text, nothing is written to the clipboard and nothing is
            // pasted.
            if (clipResult.HasText)
            {
                // The clip is tagged with the Timestamps source before the paste, which reads back
                // the current clipboard.
                await WriteToClipboardAsync(clipResult.Clip, CurrentClipboardSource.Timestamps);
                await TimestampShouldBePastedAsync(timestampPattern);
            }
            return;
        }


        public string CheckTimestampPatternsLimitation()
        {
            // Returns the message and also shows it in the views when the limit is reached;
            // returns null while there is still room.
            if (IsLimitationReached(DorsaTiaPage.Timestamps))
            {
                _modelAdapter.ViewsDisplayLimitationAsync(timestampLimitMessage);
                return timestampLimitMessage;
            }
            return null;
        }


        public async Task RemoveTimestampPatternAsync(ITimestampPattern timestampPattern)
        {
            // The views are redrawn before the save, so the removal is visible even while the
            // write is still running.
            TimestampPatterns.Remove(timestampPattern);
            await _modelAdapter.ViewsDisplayTimestampPatternsAsync();
            await SaveTimestampPatternsAsync();
        }




        public string CheckGuidPatternsLimitation()
        {
            if (IsLimitationReached(DorsaTiaPage.Guids))
            {
                _modelAdapter.ViewsDisplayLimitationAsync(guidLimitMessage);
                return guidLimitMessage;
            }
            return null;
        }


        public async Task GuidShouldBeCurrentClipboardAsync(IGuidPattern guidPattern)
        {
            if (guidPattern == null)
                return;
            // The GUID is generated before CreateClip, so the clip carries the fresh value.
            await guidPattern.GenerateGuidAsync();
            var clipResult = guidPattern.CreateClip();
            if (clipResult.HasText)
            {
                await WriteToClipboardAsync(clipResult.Clip, CurrentClipboardSource.Guids);
            }
        }


        public async Task GuidShouldBePastedAsync(IGuidPattern guidPattern)
        {
            await PasteCurrentClipboardAsync();
            await DisplayTimeSavedAsync();
        }


        /// <summary>
        /// Nothing is pasted when the pattern yields no text, as for timestamps.
        /// </summary>
        public async Task GuidShouldBeCurrentClipboardAndPastedAsync(IGuidPattern guidPattern)
        {
            await GuidShouldBeCurrentClipboardAsync(guidPattern);
            // CreateClip is called a second time only to decide whether to paste; a null pattern
            // leads to nothing being written or pasted.
            if (guidPattern != null && guidPattern.CreateClip().HasText)
                await GuidShouldBePastedAsync(guidPattern);
        }


        public async Task RemoveGuidPatternAsync(IGuidPattern guidPattern)
        {
            GuidPatterns.Remove(guidPattern);
            await _modelAdapter.ViewsDisplayGuidPatternsAsync();
            await SaveGuidPatternsAsync();
        }




        public async Task<bool> ResetAllFiltersAsync()
        {
            bool anyChange = false;
            // All four resets are always called, because each sits in its own if statement;
            // anyChange records whether at least one of them reported a change.
            if ((await ResetTextFilterAsync(false)) == true) anyChange = true;
            if ((await ResetFavoritesFilterAsync(false)) == true) anyChange = true;
            if ((await ResetClipTypeFilterAsync(false)) == true) anyChange = true;
            if ((await ResetTimeFilterAsync(false)) == true) anyChange = true;
            if (anyChange)
            {
                // The filtered lists are emptied before the views redraw History and Favorites.
                HistoryFiltered.Clear();
                FavoritesFiltered.Clear();
                await _modelAdapter.ViewsDisplayHistoryAsync();
                await _modelAdapter.ViewsDisplayFavoritesAsync();
                return true;
            }
            return false;
        }


        public async Task SetTextFilterAsync(string textFilter)
        {
            // The text filter can be combined with one other filter; setting it resets the
            // favorites, clip type and time filters but not itself.
            _TextFilter = textFilter;
            await ResetFavoritesFilterAsync(false);
            await ResetClipTypeFilterAsync(false);
            await ResetTimeFilterAsync(false);
            await _modelAdapter.ViewsDisplayHistoryAsync();
            await _modelAdapter.ViewsDisplayFavoritesAsync();
        }


        public async Task SetFavoritesFilterAsync()
        {
            // The favorites, clip type and time filters exclude one another: each setter resets
            // the other two and leaves the text filter alone.
            _FavoritesFilter = true;
            await ResetClipTypeFilterAsync(false);
            await ResetTimeFilterAsync(false);
            await _modelAdapter.ViewsDisplayHistoryAsync();
            await _modelAdapter.ViewsDisplayFavoritesAsync();
        }


        public async Task SetClipTypeFilterAsync(ClipType clipType)
        {
            _ClipTypeFilter = clipType;
            await ResetFavoritesFilterAsync(false);
            await ResetTimeFilterAsync(false);
            await _modelAdapter.ViewsDisplayHistoryAsync();
            await _modelAdapter.ViewsDisplayFavoritesAsync();
        }


        public async Task SetTimeFilterAsync(FilterTimeBase.TimeFilterValues timeFilterValue)
        {
            _TimeFilter = timeFilterValue;
            await ResetFavoritesFilterAsync(false);
            await ResetClipTypeFilterAsync(false);
            await _modelAdapter.ViewsDisplayHistoryAsync();
            await _modelAdapter.ViewsDisplayFavoritesAsync();
        }




        /// <summary>
        /// Each save is started on the thread pool, so the five saves run concurrently. The
        /// returned task completes when all of them have written their data.
        /// </summary>
        public Task SaveAsync()
        {
            return Task.WhenAll(
            Task.Run(() => SavePreferencesAsync()),
            Task.Run(() => SaveHistoryAsync()),
            Task.Run(() => SaveFavoritesAsync()),
            Task.Run(() => SaveTimestampPatternsAsync()),
            Task.Run(() => SaveGuidPatternsAsync()));
        }


        public async Task LoadAsync()
        {
            // Unlike SaveAsync, loading runs one step after another, starting with preferences and
            // ending with meta data.
            await LoadPreferencesAsync();
            await LoadHistoryAsync();
            await LoadFavoritesAsync();
            await LoadTimestampPatternsAsync();
            await LoadGuidPatternsAsync();
            await LoadMetaDataAsync();
        }




        public void SetStayOnTop(bool yes)
        {
            // Each setter stores the value in DorsaTiaSettings first, and the matching Apply
            // method then copies it into the model field and passes it to the views.
            DorsaTiaSettings.StayOnTop = yes;
            ApplyStayOnTop();
        }


        public void SetWindowMode(bool standard)
        {
            DorsaTiaSettings.WindowMode = standard;
            ApplyWindowMode();
        }


        public void SetShortcutsHelpExpanded(bool yes)
        {
            DorsaTiaSettings.ShortcutsHelpExpanded = yes;
            ApplyShortcutsHelpExpanded();
        }


        public void SetClipboardAutoMonitoring(bool yes)
        {
            DorsaTiaSettings.ClipboardAutoMonitoring = yes;
            ApplyClipboardAutoMonitoring();
        }


        public void SetHistoryRecording(bool yes)
        {
            DorsaTiaSettings.HistoryRecording = yes;
            ApplyHistoryRecording();
        }




        public void ApplyDefaultValues()
        {
            // All five settings are reset before any of them is applied, so every Apply call reads
            // the default values.
            DorsaTiaSettings.StayOnTop = Constants.DefaultStayOnTop;
            DorsaTiaSettings.WindowMode = Constants.DefaultWindowMode;
            DorsaTiaSettings.ShortcutsHelpExpanded = Constants.DefaultShortcutsHelpExpanded;
            DorsaTiaSettings.ClipboardAutoMonitoring = Constants.DefaultAutoClipboardMonitoring;
            DorsaTiaSettings.HistoryRecording = Constants.DefaultHistoryRecording;
            ApplyStayOnTop();
            ApplyWindowMode();
            ApplyShortcutsHelpExpanded();
            ApplyClipboardAutoMonitoring();
            ApplyHistoryRecording();
        }


        public void ApplyStayOnTop()
        {
            // The local field is refreshed from DorsaTiaSettings, so calling this method again
            // without changing the setting gives the same state.
            _stayOnTop = DorsaTiaSettings.StayOnTop;
            _modelAdapter.ViewsApplyStayOnTop(DorsaTiaSettings.StayOnTop);
        }


        public void ApplyWindowMode()
        {
            _windowMode = DorsaTiaSettings.WindowMode;
            _modelAdapter.ViewsApplyWindowMode(DorsaTiaSettings.WindowMode);
        }


        public void ApplyShortcutsHelpExpanded()
        {
            _shortcutsHelpExpanded = DorsaTiaSettings.ShortcutsHelpExpanded;
            _modelAdapter.ViewsApplyShortcutsHelpExpanded(_shortcutsHelpExpanded);
        }


        public void ApplyClipboardAutoMonitoring()
        {
            _clipboardAutoMonitoring = DorsaTiaSettings.ClipboardAutoMonitoring;
            // The observer's flag is set before the change is simulated, so the simulated
            // clipboard change already runs under the new monitoring setting.
            _clipboardObserver.AutoMonitoring = _clipboardAutoMonitoring;
            _clipboardObserver.SimulateClipboardContentChangedAsync();
            _modelAdapter.ViewsDisplayClipboardAutoMonitoringState(_clipboardAutoMonitoring);
        }


        public void ApplyHistoryRecording()
        {
            // Only the flag and the views are updated here; History itself is left as it is.
            _isHistoryEnabled = DorsaTiaSettings.HistoryRecording;
            _modelAdapter.ViewsDisplayHistoryRecordingState(_isHistoryEnabled);
        }




        public IClip NumericHotKeyToClip(int numericHotkey)
        {
            // Hotkey 0 always selects the current clipboard clip, whatever page is shown.
            if (numericHotkey == 0)
            {
                return CurrentClipboard.CurrentClip;
            }
            List<IClip> clips;
            // Only the History and Favorites pages map hotkeys to clips; on any other page the
            // result is null.
            switch (_currentPage)
            {
                case DorsaTiaPage.History:
                    clips = HistoryFiltered.ToList();
                    break;
                case DorsaTiaPage.Favorites:
                    clips = FavoritesFiltered.ToList();
                    break;
                default:
                    return null;
            }
            // Hotkeys count from 1, so hotkey 3 returns clips[2] of the filtered list; a hotkey
            // above the list size, such as 5 for a list of 4, returns null.
            if (numericHotkey > clips.Count)
            {
                return null;
            }
            var clip = clips[numericHotkey - 1];
            // The list is scrolled to the top only when a clip is found.
            ScrollListToTop();
            return clip;
        }


        public ITimestampPattern NumericHotKeyToTimestampPattern(int numericHotkey)
        {
            if (numericHotkey == 0)
            {
                return null;
            }
            // The match is made on each pattern's own NumericHotkey property, not on its position;
            // FirstOrDefault gives null when no pattern carries that hotkey.
            ITimestampPattern timestampPattern = TimestampPatterns.FirstOrDefault(ts => ts.NumericHotkey == numericHotkey);
            // The scroll happens even when no pattern matched.
            ScrollListToTop();
            return timestampPattern;
        }


        public IGuidPattern NumericHotKeyToGuidPattern(int numericHotkey)
        {
            if (numericHotkey == 0)
            {
                return null;
            }
            IGuidPattern guidPattern = GuidPatterns.FirstOrDefault(gd => gd.NumericHotkey == numericHotkey);
            ScrollListToTop();
            return guidPattern;
        }


        public async Task GenerateGuidAsync()
        {
            IGuidPattern guidPattern = null;
            // While the favorites filter is active or the time filter is anything other than All,
            // the empty pattern is used instead of a stored one.
            if (_FavoritesFilter == true || _TimeFilter != FilterTimeBase.TimeFilterValues.All)
            {
                guidPattern = Constants.EmptyIGuidPattern;
            }
            else
            {
                // Otherwise the last stored GUID pattern is used; it falls back to the empty
                // pattern when the list has no entries or when generating the GUID returns false.
                guidPattern = GuidPatterns.LastOrDefault();
                if (guidPattern == null)
                {
                    guidPattern = Constants.EmptyIGuidPattern;
                }
                else if (await guidPattern.GenerateGuidAsync() == false)
                {
                    guidPattern = Constants.EmptyIGuidPattern;
                }
            }
            // The chosen pattern goes through the clipboard-and-paste path, which generates a GUID
            // from it again before the clip is built.
            await GuidShouldBeCurrentClipboardAndPastedAsync(guidPattern);
        }


        public async Task GenerateCustomGuidAsync(IGuidPattern pattern)
        {
            // A null pattern, or one whose generation returns false, ends the call without
            // touching the clipboard.
            if (pattern == null || await pattern.GenerateGuidAsync() == false)
            {
                return;
            }
            await GuidShouldBeCurrentClipboardAndPastedAsync(pattern);
        }




        /// <summary>
        /// The size limits apply only while Constants.IsLimited is true; otherwise the lists are unbounded. For
        /// example, with the limits on, the 999th history entry reaches the limit.
        /// </summary>
        public bool IsLimitationReached(DorsaTiaPage collectionPage)
        {
            if (Constants.IsLimited == false)
                return false;

            bool isLimitationReached = false;
            switch (collectionPage)
            {
                case DorsaTiaPage.History:
                    // Limits are inclusive thresholds: History is full at 999 or more entries, and
                    // Favorites and each pattern list at 99 or more.
                    isLimitationReached = History.Count >= 999;
                    break;
                case DorsaTiaPage.Favorites:
                    isLimitationReached = Favorites.Count >= 99;
                    break;
                case DorsaTiaPage.Timestamps:
                    isLimitationReached = TimestampPatterns.Count >= 99;
                    break;
                case DorsaTiaPage.Guids:
                    isLimitationReached = GuidPatterns.Count >= 99;
                    break;
            }
            return isLimitationReached;
        }


        public string GetLimitationString(DorsaTiaPage collectionPage)
        {
            // A page outside the four limited ones never reaches the limit, so it always gets an
            // empty string here.
            if (IsLimitationReached(collectionPage) == false)
            {
                return string.Empty;
            }
            int limitation = 0;
            switch (collectionPage)
            {
                case DorsaTiaPage.History:
                    limitation = 999;
                    break;
                case DorsaTiaPage.Favorites:
                    limitation = 99;
                    break;
                case DorsaTiaPage.Timestamps:
                    limitation = 99;
                    break;
                case DorsaTiaPage.Guids:
                    limitation = 99;
                    break;
            }
            // The format receives Constants.Limitation, the maximum and a plural suffix from the
            // resources; the maximum here is 999 or 99, so the suffix is always added.
            return string.Format(_englishOrGermanResourceManager.GetString("LimitationIsMax"), Constants.Limitation, limitation, (limitation > 1) ? _englishOrGermanResourceManager.GetString("s") : string.Empty);
        }




        public async Task ClearFavoritesAsync()
        {
            // Each favorite is removed together with its matching flagged instances in History;
            // the views are redrawn and the data saved only when the removal reports success.
            var resultRemove = await Favorites.ForEachRemoveAsync((IClip c) => RemoveFavoriteInstancesAsync(c));

            if (resultRemove.ResultBool)
            {
                await _modelAdapter.ViewsDisplayFavoritesAsync();
                await SaveFavoritesAsync();
            }
        }


        public async Task ClearTimestampsAsync()
        {
            // After clearing, the list holds one empty pattern rather than no entries.
            var resultClearAdd = await TimestampPatterns.ClearAddAsync(new List<ITimestampPattern> { Constants.EmptyITimestampPattern });

            if (resultClearAdd.ResultBool)
            {
                await _modelAdapter.ViewsDisplayTimestampPatternsAsync();
                await SaveTimestampPatternsAsync();
            }
        }


        public async Task ClearGuidPatternsAsync()
        {
            // As with timestamps, the GUID list is left holding a single empty pattern.
            var resultClearAdd = await GuidPatterns.ClearAddAsync(new List<IGuidPattern> { Constants.EmptyIGuidPattern });

            if (resultClearAdd.ResultBool)
            {
                await _modelAdapter.ViewsDisplayGuidPatternsAsync();
                await SaveGuidPatternsAsync();
            }
        }


        public async Task DisplayTimeSavedAsync()
        {
            // When no meta data has been loaded, no saved time is shown.
            if (MetaData != null)
            {
                await _modelAdapter.ViewsDisplayTimeSavedAsync(MetaData.TimeSaved);
            }
            else
            {
                await Task.FromResult(false);
            }
        }


        #endregion

        #endregion


        #region   P A R T I A L

        private void ClearFavoriteReferences(IClip current)
        {
            // FavoriteStarShown returns the matching history entry or null; both favorite flags
            // are cleared only on that one entry.
            var isFavoriteCurrent = FavoriteStarShown(current, History);
            if (isFavoriteCurrent != null)
            {
                isFavoriteCurrent.IsFavorite = false;
                isFavoriteCurrent.FavoriteStarShown = false;
            }
        }


        private async Task<bool> RemoveFavorite(IClip clip)
        {
            // A negative index means the clip is not in Favorites, and the method then returns
            // false without saving.
            var resultIndexOf = await Favorites.IndexOfAsync(clip);
            if (resultIndexOf.ResultInt >= 0)
            {
                // this is needed, may be false even if in favorites
                clip.IsFavorite = true;
                // The Favorites entry is removed by the index found above, and the change is saved
                // right after.
                RemoveFromAndDisplayFavorites(clip, resultIndexOf.ResultInt);
                await SaveFavoritesAsync();
                return true;
            }
            return false;
        }


        private async Task RemoveFavoriteInstancesAsync(IClip clip)
        {
            var resultForEach = await History.ForEachObjectWithIndex(
                (c, index) =>
                {
                    // Only history entries that are flagged as favorite and equal the given clip
                    // are affected.
                    if (c.IsFavorite == true && c.IsEqualTo(clip) == true)
                    {
                        // Entries showing the star are removed from History unless
                        // _HaveToRemoveInstances already holds them; every matching entry has both
                        // flags cleared, whether it was removed or not.
                        if (c.FavoriteStarShown == true && _HaveToRemoveInstances.Contains(c) == false)
                            RemoveFromAndDisplayHistory(c, index);
                        c.IsFavorite = false;
                        c.FavoriteStarShown = false;
                    }
                }
            );
        }


        private bool IsCurrentClip(IClip clip)
        {
            // A null clip never counts as current; any other clip is compared with Equals against
            // the current clipboard clip.
            return clip != null && clip.Equals(CurrentClipboard.CurrentClip);
        }


        private bool ClipIsFavorite(IClip clip)
        {
            // Meta clips are never reported as favorites, even if Favorites contains them.
            if ((clip == null) || (clip.IsMetaClip == true))
                return false;
            return Favorites.Contains(clip);
        }


        private void UpdateCurrentClip(IClip clip)
        {
            // The star is made to mirror Favorites membership before the clip becomes current.
            clip.IsFavorite = ClipIsFavorite(clip);
            clip.FavoriteStarShown = clip.IsFavorite;
            CurrentClipboard.CurrentClip = clip;
        }


        private void AddToHistory(IClip clip)
        {
            // The same flag sync as for the current clip is done before the clip is queued into
            // History.
            clip.IsFavorite = ClipIsFavorite(clip);
            clip.FavoriteStarShown = clip.IsFavorite;
            History.Enqueue(clip);
            appEventReporter.ReportAppEvent("clipboard content changed", "history count: ", null, 0);
        }


        private int HistoryCountWithOffsetCurrentClip()
        {
            int currentOffset = 0;
            // Only image clips are counted: for example, three images in History plus an image as
            // the current clip gives 4.
            if (CurrentClipboard.CurrentClip is ClipImage)
            {
                currentOffset = 1;
            }
            return History.OfType<ClipImage>().Count() + currentOffset;
        }


        private async Task<bool> HistoryAppendNowClipAsync(IClip fromClip)
        {
            // have to remove first instances to keep them sorted by time
            var resultRemove = await History.RemoveAsync(fromClip);
            if (resultRemove.ResultBool)
            {
                // It is the current clipboard clip that is queued, not fromClip; when fromClip was
                // not found in History, nothing is queued and false is returned.
                var resultEnqueue = await History.EnqueueAsync(CurrentClipboard.CurrentClip);
                return resultEnqueue.ResultBool;
            }
            return false;
        }
        #endregion
    }
}
