using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorsaTia.AppBase;
using DorsaTia.AppBase.Extensions;
using DorsaTia.AppBase.Feedback;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.ControlsBase;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.MvcViewBase;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        #region   P U B L I C

        #region   M E T H O D S


        /// <summary>
        /// The pattern argument is not used. The paste is sent to whatever is on the clipboard now,
        /// so callers must set the clip first.
        /// </summary>
        public async Task TimestampShouldBePastedAsync(ITimestampPattern timestampPattern)
        {
            await Task.Run(() => Win32API.SendPasteEvent(2));
            await DisplayTimeSavedAsync();
        }


        /// <summary>
        /// Nothing is pasted when the pattern yields no text, so the previous clipboard content is
        /// never pasted by mistake.
        /// </summary>
        public async Task TimestampShouldBeCurrentClipboardAndPastedAsync(ITimestampPattern timestampPattern)
        {
            if (timestampPattern == null)
                return;
            var clipResult = timestampPattern.CreateClip();
            if (clipResult.HasText)
            {
                CurrentClipboard.CurrentClip = clipResult.Clip;
                await TimestampShouldBePastedAsync(timestampPattern);
            }
            return;
        }


        /// <summary>
        /// Returns the limitation text to show, or null when another pattern may be added.
        /// </summary>
        public string CheckTimestampPatternsLimitation()
        {
            if (IsLimitationReached(DorsaTiaPage.Timestamps))
            {
                dc.ViewsDisplayLimitationAsync(cy);
                return cy;
            }
            return null;
        }


        /// <summary>
        /// The pattern is added before duplicates are removed, so an identical existing entry is
        /// collapsed. The list is then displayed and saved in that order.
        /// </summary>
        public async Task AddTimestampPatternAsync(ITimestampPattern timestampPattern)
        {
            TimestampPatterns.Add(timestampPattern);
            await RemoveDoublesTimestampPatternsAsync();
            await DisplayUpdatedTimestampPatternsAsync(timestampPattern);
            await SaveTimestampPatternsAsync();
        }


        public async Task RemoveTimestampPatternAsync(ITimestampPattern timestampPattern)
        {
            TimestampPatterns.Remove(timestampPattern);
            await DisplayUpdatedTimestampPatternsAsync(timestampPattern, true);
            await SaveTimestampPatternsAsync();
        }


        /// <summary>
        /// Every removal is displayed one at a time, but the list is saved once at the end.
        /// </summary>
        public async Task DeleteTimestampPatternsAsync(ICollection<ITimestampPattern> timestampPatterns)
        {
            foreach (ITimestampPattern timestampPattern in timestampPatterns)
            {
                TimestampPatterns.Remove(timestampPattern);
                await DisplayUpdatedTimestampPatternsAsync(timestampPattern, true);
            }
            await SaveTimestampPatternsAsync();
        }




        public string CheckGuidPatternsLimitation()
        {
            if (IsLimitationReached(DorsaTiaPage.Guids))
            {
                dc.ViewsDisplayLimitationAsync(cz);
                return cz;
            }
            return null;
        }


        /// <summary>
        /// A fresh GUID is generated before the clip is built, so each call produces a new value.
        /// </summary>
        public async Task GuidShouldBeCurrentClipboardAsync(IGuidPattern guidPattern)
        {
            if (guidPattern == null)
                return;
            await guidPattern.GenerateGuidAsync();
            var clipResult = guidPattern.CreateClip();
            if (clipResult.HasText)
            {
                CurrentClipboard.CurrentClip = clipResult.Clip;
            }
        }


        public async Task GuidShouldBePastedAsync(IGuidPattern guidPattern)
        {
            await Task.Run(() => Win32API.SendPasteEvent(2));
            await DisplayTimeSavedAsync();
        }


        public async Task GuidShouldBeCurrentClipboardAndPastedAsync(IGuidPattern guidPattern)
        {
            await GuidShouldBeCurrentClipboardAsync(guidPattern);
            await GuidShouldBePastedAsync(guidPattern);
        }


        public async Task AddGuidPatternAsync(IGuidPattern guidPattern)
        {
            GuidPatterns.Add(guidPattern);
            await RemoveDoublesGuidPatternsAsync();
            await DisplayUpdatedGuidPatternsAsync(guidPattern);
            await SaveGuidPatternsAsync();
        }


        public async Task RemoveGuidPatternAsync(IGuidPattern guidPattern)
        {
            GuidPatterns.Remove(guidPattern);
            await DisplayUpdatedGuidPatternsAsync(guidPattern, true);
            await SaveGuidPatternsAsync();
        }


        /// <summary>
        /// Same as for timestamps: per-item display, single save.
        /// </summary>
        public async Task DeleteGuidPatternsAsync(ICollection<IGuidPattern> guidPatterns)
        {
            foreach (var gp in guidPatterns)
            {
                GuidPatterns.Remove(gp);
                await DisplayUpdatedGuidPatternsAsync(gp, true);
            }
            await SaveGuidPatternsAsync();
        }




        /// <summary>
        /// Each reset is called with false so the views are refreshed at most once, and only if any
        /// filter was active. The filtered caches are cleared first so the displays rebuild them.
        /// </summary>
        public async Task<bool> ResetAllFiltersAsync()
        {
            bool anyChange = false;
            if ((await ResetTextFilterAsync(false)) == true) anyChange = true;
            if ((await ResetFavoritesFilterAsync(false)) == true) anyChange = true;
            if ((await ResetClipTypeFilterAsync(false)) == true) anyChange = true;
            if ((await ResetTimeFilterAsync(false)) == true) anyChange = true;
            if (anyChange)
            {
                HistoryFiltered.Clear();
                FavoritesFiltered.Clear();
                await DisplayHistoryAsync();
                await DisplayFavoritesAsync();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Setting a filter clears the favourites, type and time filters, but not the text filter
        /// itself. The other setters likewise clear only the filters other than their own, so the
        /// text filter stays in effect alongside whichever other filter is set.
        /// </summary>
        public async Task SetTextFilterAsync(string textFilter)
        {
            _TextFilter = textFilter;
            await ResetFavoritesFilterAsync(false);
            await ResetClipTypeFilterAsync(false);
            await ResetTimeFilterAsync(false);
            await DisplayHistoryAsync();
            await DisplayFavoritesAsync();
        }


        /// <summary>
        /// Returns true only when a filter was actually cleared. The refreshViews argument lets
        /// batch callers defer the redraw.
        /// </summary>
        public async Task<bool> ResetTextFilterAsync(bool refreshViews)
        {
            if (_TextFilter == string.Empty)
            {
                return false;
            }
            else
            {
                _TextFilter = string.Empty;
                if (refreshViews)
                {
                    await DisplayHistoryAsync();
                    await DisplayFavoritesAsync();
                }
                return true;
            }
        }


        public async Task SetFavoritesFilterAsync()
        {
            _FavoritesFilter = true;
            await ResetClipTypeFilterAsync(false);
            await ResetTimeFilterAsync(false);
            await DisplayHistoryAsync();
            await DisplayFavoritesAsync();
        }


        public async Task<bool> ResetFavoritesFilterAsync(bool refreshViews)
        {
            if (_FavoritesFilter == false)
            {
                return false;
            }
            else
            {
                _FavoritesFilter = false;
                if (refreshViews)
                {
                    await DisplayHistoryAsync();
                    await DisplayFavoritesAsync();
                }
                return true;
            }
        }


        public async Task SetClipTypeFilterAsync(ClipType clipType)
        {
            _ClipTypeFilter = clipType;
            await ResetFavoritesFilterAsync(false);
            await ResetTimeFilterAsync(false);
            await DisplayHistoryAsync();
            await DisplayFavoritesAsync();
        }


        public async Task<bool> ResetClipTypeFilterAsync(bool refreshViews)
        {
            if (_ClipTypeFilter == ClipType.All)
            {
                return false;
            }
            else
            {
                _ClipTypeFilter = ClipType.All;
                if (refreshViews)
                {
                    await DisplayHistoryAsync();
                    await DisplayFavoritesAsync();
                }
                return true;
            }
        }


        public async Task SetTimeFilterAsync(FilterTimeBase.TimeFilterValues timeFilterValue)
        {
            _TimeFilter = FilterTimeBase.DateTimeForTimeFilterValue(timeFilterValue);
            await ResetFavoritesFilterAsync(false);
            await ResetClipTypeFilterAsync(false);
            await DisplayHistoryAsync();
            await DisplayFavoritesAsync();
        }


        /// <summary>
        /// DateTime.MinValue marks the time filter as inactive.
        /// </summary>
        public async Task<bool> ResetTimeFilterAsync(bool refreshViews)
        {
            if (_TimeFilter == DateTime.MinValue)
            {
                return false;
            }
            else
            {
                _TimeFilter = DateTime.MinValue;
                if (refreshViews)
                {
                    await DisplayHistoryAsync();
                    await DisplayFavoritesAsync();
                }
                return true;
            }
        }




        /// <summary>
        /// Each save is started on the thread pool and not awaited, so the five saves run
        /// concurrently and their exceptions are never observed. The returned task is already
        /// complete and does not mean the data is written.
        /// </summary>
        public Task SaveAsync()
        {
            Task.Run(() => SavePreferencesAsync());
            Task.Run(() => SaveHistoryAsync());
            Task.Run(() => SaveFavoritesAsync());
            Task.Run(() => SaveTimestampPatternsAsync());
            Task.Run(() => SaveGuidPatternsAsync());
            return Task.FromResult(false);
        }


        /// <summary>
        /// Loads run one after another, preferences first, so later loads see the loaded
        /// preferences.
        /// </summary>
        public async Task LoadAsync()
        {
            await LoadPreferencesAsync();
            await LoadHistoryAsync();
            await LoadFavoritesAsync();
            await LoadTimestampPatternsAsync();
            await LoadGuidPatternsAsync();
            await Task.FromResult(false);
        }




        public void SetStayOnTop(bool yes)
        {
            cp.StayOnTop = yes;
            ApplyStayOnTop();
        }


        public void SetWindowMode(bool standard)
        {
            cp.WindowMode = standard;
            ApplyWindowMode();
        }


        public void SetShortcutsHelpExpanded(bool yes)
        {
            cp.ShortcutsHelpExpanded = yes;
            ApplyShortcutsHelpExpanded();
        }


        public void SetClipboardAutoMonitoring(bool yes)
        {
            cp.ClipboardAutoMonitoring = yes;
            ApplyClipboardAutoMonitoring();
        }


        public void SetHistoryRecording(bool yes)
        {
            cp.HistoryRecording = yes;
            ApplyHistoryRecording();
        }




        /// <summary>
        /// All preference values are set before any are applied, so each Apply call reads the
        /// defaults.
        /// </summary>
        public void ApplyDefaultValues()
        {
            cp.StayOnTop = Constants.DefaultStayOnTop;
            cp.WindowMode = Constants.DefaultWindowMode;
            cp.ShortcutsHelpExpanded = Constants.DefaultShortcutsHelpExpanded;
            cp.ClipboardAutoMonitoring = Constants.DefaultAutoClipboardMonitoring;
            cp.HistoryRecording = Constants.DefaultHistoryRecording;
            ApplyStayOnTop();
            ApplyWindowMode();
            ApplyShortcutsHelpExpanded();
            ApplyClipboardAutoMonitoring();
            ApplyHistoryRecording();
        }


        public void ApplyStayOnTop()
        {
            dh = cp.StayOnTop;
            dc.ViewsApplyStayOnTop(cp.StayOnTop);
        }


        public void ApplyWindowMode()
        {
            di = cp.WindowMode;
            dc.ViewsApplyWindowMode(cp.WindowMode);
        }


        public void ApplyShortcutsHelpExpanded()
        {
            dg = cp.ShortcutsHelpExpanded;
            dc.ViewsApplyShortcutsHelpExpanded(dg);
        }


        /// <summary>
        /// Changing monitoring simulates a clipboard change so the new state takes effect
        /// immediately.
        /// </summary>
        public void ApplyClipboardAutoMonitoring()
        {
            dd = cp.ClipboardAutoMonitoring;
            co.AutoMonitoring = dd;
            co.SimulateClipboardContentChangedAsync();
            dc.ViewsDisplayClipboardAutoMonitoringState(dd);
        }


        public void ApplyHistoryRecording()
        {
            de = cp.HistoryRecording;
            dc.ViewsDisplayHistoryRecordingState(de);
        }




        /// <summary>
        /// Hotkey 0 always maps to the current clipboard clip. Hotkeys 1..n index the filtered list
        /// of the active page, so 1 selects the first shown entry. Values above the count, and
        /// other pages, yield null.
        /// </summary>
        public IClip NumericHotKeyToClip(int numericHotkey)
        {
            if (numericHotkey == 0)
            {
                return CurrentClipboard.CurrentClip;
            }
            List<IClip> clips;
            switch (dm)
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
            // Negative hotkeys are not rejected here and would make the index below negative.
            if (numericHotkey > clips.Count)
            {
                return null;
            }
            var clip = clips[numericHotkey - 1];
            ScrollListToTop();
            return clip;
        }


        public ITimestampPattern NumericHotKeyToTimestampPattern(int numericHotkey)
        {
            if (numericHotkey == 0)
            {
                return null;
            }
            // Takes the first pattern bound to this hotkey, or null if none is bound. The list is
            // scrolled to the top even when nothing is found.
            ITimestampPattern timestampPattern = TimestampPatterns.FirstOrDefault(ts => ts.NumericHotkey == numericHotkey);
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


        /// <summary>
        /// With the favourites or time filter active, the empty pattern is used instead of the last
        /// GUID pattern. It is also used when no pattern exists or generation fails.
        /// </summary>
        public async Task GenerateGuidAsync()
        {
            IGuidPattern guidPattern = null;
            if (_FavoritesFilter == true || _TimeFilter != DateTime.MinValue)
            {
                guidPattern = Constants.EmptyIGuidPattern;
            }
            else
            {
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
            await GuidShouldBeCurrentClipboardAndPastedAsync(guidPattern);
        }


        /// <summary>
        /// Null patterns and failed generation return silently, so nothing is pasted.
        /// </summary>
        public async Task GenerateCustomGuidAsync(IGuidPattern pattern)
        {
            if (pattern == null || await pattern.GenerateGuidAsync() == false)
            {
                return;
            }
            await GuidShouldBeCurrentClipboardAndPastedAsync(pattern);
        }




        /// <summary>
        /// The size limits apply only while db is true; otherwise the lists are unbounded. For
        /// example, with db set, the 999th history entry reaches the limit.
        /// </summary>
        public bool IsLimitationReached(DorsaTiaPage collectionPage)
        {
            if (db == false)
                return false;

            bool isLimitationReached = false;
            switch (collectionPage)
            {
                case DorsaTiaPage.History:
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


        /// <summary>
        /// The numbers here must match those in IsLimitationReached. An empty string means the
        /// limit is not reached.
        /// </summary>
        public string GetLimitationString(DorsaTiaPage collectionPage)
        {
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
            // The "s" resource is appended for plural limits. Every limit here is above 1, so it
            // is always added.
            var s = string.Format(_englishOrGermanResourceManager.GetString("LimitationIsMax"), Constants.Limitation, limitation, (limitation > 1) ? _englishOrGermanResourceManager.GetString("s") : string.Empty);
            return s;
        }




        public async Task ClearHistoryAsync()
        {
            // A pending temporary clear of the current clip takes priority: it blanks only the
            // current clip, and the history stays untouched for this call.
            if (_isCurrentClipClearedTemporary)
            {
                CurrentClipboard.CurrentClip = Constants.EmptyIClip;
                _isCurrentClipClearedTemporary = false;
                await DisplayHistoryCurrentClipAsync();
                return;
            }

            // Each dequeued image clip has its file deleted through the callback. The view is
            // refreshed and the history saved only when the clear reports a change.
            var resultBool = await History.ClearDequeueAsync((ClipImage i) => Win32API.DeleteFile(i.ImageDirectory, i.ImageFileName));

            if (resultBool)
            {
                await DisplayHistoryAsync();
                await SaveHistoryAsync();
            }
        }


        public async Task ClearFavoritesAsync()
        {
            // Each favourite is removed together with its starred instances in the history before
            // the list is redisplayed and saved.
            var resultRemove = await Favorites.ForEachRemoveAsync((IClip c) => RemoveFavoriteInstancesAsync(c));

            if (resultRemove.ResultBool)
            {
                await DisplayFavoritesAsync();
                await SaveFavoritesAsync();
            }
        }


        public async Task ClearTimestampsAsync()
        {
            // The list is reset to a single empty pattern instead of being left empty.
            var resultClearAdd = await TimestampPatterns.ClearAddAsync(new List<ITimestampPattern> { Constants.EmptyITimestampPattern });

            if (resultClearAdd.ResultBool)
            {
                await DisplayTimestampPatternsAsync();
                await SaveTimestampPatternsAsync();
            }
        }


        public async Task ClearGuidPatternsAsync()
        {
            // Same as timestamps: the cleared list keeps one empty GUID pattern.
            var resultClearAdd = await GuidPatterns.ClearAddAsync(new List<IGuidPattern> { Constants.EmptyIGuidPattern });

            if (resultClearAdd.ResultBool)
            {
                await DisplayGuidPatternsAsync();
                await SaveGuidPatternsAsync();
            }
        }


        /// <summary>
        /// When metadata is absent, nothing is shown.
        /// </summary>
        public async Task DisplayTimeSavedAsync()
        {
            if (MetaData != null)
            {
                await dc.ViewsDisplayTimeSavedAsync(MetaData.TimeSaved);
            }
            else
            {
                await Task.FromResult(false);
            }
        }


        /// <summary>
        /// Fire-and-forget async void: callers cannot await it or catch its exceptions. The first
        /// pass deletes an image file when no other history entry shares it; the second pass
        /// deletes it when the image is referenced at most once in the history.
        /// </summary>
        public async void DeleteUnusedImageFilesAsync()
        {
            // check if image file in queue
            await DeletedAsync(CurrentClipboard.CurrentClip);
            foreach (var clip in History)
            {
                await DeletedAsync(clip);
            }
            // check if image file in history
            await HistoryContainsAsync(CurrentClipboard.CurrentClip);
            foreach (var clip in History)
            {
                await HistoryContainsAsync(clip);
            }

            async Task DeletedAsync(IClip fileToCheck)
            {
                if (fileToCheck is ClipImage)
                {
                    var clipImage = fileToCheck as ClipImage;
                    // Skips the clip's own queue index so the clip is not counted as a duplicate
                    // of itself; a false result means no other entry uses the file.
                    var result = await History.AnyAsyncSkipClipOnIndex(clipImage, (IClip c) => clipImage.IsEqualTo(c) == true, History.QueueIndexOf(clipImage));
                    if (result.ResultBool == false)
                    {
                        await Task.Run(() => Win32API.DeleteFile(clipImage.ImageDirectory, clipImage.ImageFileName));
                    }
                }
            }

            async Task HistoryContainsAsync(IClip fileToCheck)
            {
                if (fileToCheck is ClipImage)
                {
                    var clipImage = fileToCheck as ClipImage;
                    int imageUsedCount = 0;
                    // The counter lives outside the predicate, so the predicate returns true only
                    // on the second match. A single reference in the history still leads to the
                    // delete below.
                    var result = await History.AnyAsync(
                        (IClip c) =>
                        {
                            if (clipImage.IsEqualTo(c))
                            {
                                imageUsedCount++;
                                if (imageUsedCount > 1)
                                {
                                    return true;
                                }
                            }
                            return false;
                        });
                    if (result.ResultBool == true)
                    {
                        return;
                    }
                    await Task.Run(() => Win32API.DeleteFile(clipImage.ImageDirectory, clipImage.ImageFileName));
                }
            }
        }
        #endregion

        #endregion


        #region   P A R T I A L

        private void EnqueueCurrentToHistory(IClip current)
        {
            var isFavoriteCurrent = FavoriteStarShown(current, History);
            if (isFavoriteCurrent != null)
            {
                isFavoriteCurrent.IsFavorite = false;
                isFavoriteCurrent.FavoriteStarShown = false;
            }
        }


        private async Task<bool> RemoveFavorite(IClip clip)
        {
            var resultIndexOf = await Favorites.IndexOfAsync(clip);
            if (resultIndexOf.ResultInt >= 0)
            {
                // this is needed, may be false even if in favorites
                clip.IsFavorite = true;
                RemoveFromAndDisplayFavorites(clip, resultIndexOf.ResultInt);
                await SaveFavoritesAsync();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Only starred instances not already queued in _HaveToRemoveInstances are removed from the
        /// history. Every matching instance loses its favourite flags.
        /// </summary>
        private async Task RemoveFavoriteInstancesAsync(IClip clip)
        {
            var resultForEach = await History.ForEachObjectWithIndex(
                (c, index) =>
                {
                    if (c.IsFavorite == true && c.IsEqualTo(clip) == true)
                    {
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
            return clip != null && clip.Equals(CurrentClipboard.CurrentClip);
        }


        /// <summary>
        /// Meta clips are never treated as favourites.
        /// </summary>
        private bool ClipIsFavorite(IClip clip)
        {
            if ((clip == null) || (clip.IsMetaClip == true))
                return false;
            return Favorites.Contains(clip);
        }


        private void UpdateStarShown(IClip clip)
        {
            clip.IsFavorite = ClipIsFavorite(clip);
            clip.FavoriteStarShown = clip.IsFavorite;
            CurrentClipboard.CurrentClip = clip;
        }


        private void EnqueueToHistory(IClip clip)
        {
            clip.IsFavorite = ClipIsFavorite(clip);
            clip.FavoriteStarShown = clip.IsFavorite;
            History.Enqueue(clip);
            ct.ReportAppEvent("clipboard content changed", "history count: ", (string)null, 0);
        }


        /// <summary>
        /// Counts the image clips in the history, plus one when the current clip is an image. For
        /// example, 3 images plus an image on the clipboard gives 4.
        /// </summary>
        private int HistoryCountWithOffsetCurrentClip()
        {
            int currentOffset = 0;
            if (CurrentClipboard.CurrentClip is ClipImage)
            {
                currentOffset = 1;
            }
            return History.OfType<ClipImage>().Count() + currentOffset;
        }


        /// <summary>
        /// The current clip is enqueued only when the removal succeeded. If nothing was removed,
        /// the history is unchanged and false is returned.
        /// </summary>
        private async Task<bool> HistoryAppendNowClipAsync(IClip fromClip)
        {
            // have to remove first instances to keep them sorted by time
            var resultRemove = await History.RemoveAsync(fromClip);
            if (resultRemove.ResultBool)
            {
                var resultEnqueue = await History.EnqueueAsync(CurrentClipboard.CurrentClip);
                return resultEnqueue.ResultBool;
            }
            return false;
        }
        #endregion
    }
}
