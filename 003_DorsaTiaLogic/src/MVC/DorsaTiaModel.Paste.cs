/*
 * Clears or deletes history, favorites, timestamp patterns and GUID patterns, reacts to clipboard
 * changes, and pastes a chosen clip into the last active application. Each method that changes a
 * collection edits it in memory first, then redisplays and saves concurrently through
 * Task.WhenAll. Pasting runs through SwitchAndPasteClip, which keeps the current clipboard clip,
 * writes the chosen clip, simulates Ctrl+V via PasteCurrentClipboardAsync, and then writes the
 * kept clip back. The flags switchInProgress, pasteInProgress and skipFilterResetOnNextClip are
 * shared across these methods to stop reentry and to keep filters for the next clipboard-change
 * handling.
 */
using DorsaTia.AppBase;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        public async Task ClearHistoryAsync()
        {
            // The filtered view counts as a subset when it holds fewer items than History; with 3
            // of 10 shown, only those 3 are removed below.
            bool historyIsFiltered = HistoryFiltered.Count < History.Count;

            // The user is asked first, and declining leaves everything unchanged.
            if (!_modelAdapter.ViewsUserConfirmedDeletionOfHistoryClips(HistoryFiltered, historyIsFiltered))
                return;

            if (historyIsFiltered)
            {
                foreach (var li in HistoryFiltered)
                    History.Remove(li);
                // Filters are reset only after the filtered items have been removed.
                await ResetAllFiltersAsync();
            }
            else
            {
                History.Clear();
            }

            await Task.WhenAll
            (
                _modelAdapter.ViewsDisplayHistoryAsync(),
                SaveHistoryAsync()
            );
            // Image cleanup starts only after the history has been redisplayed and saved.
            DeleteUnusedImageFilesAsync();
        }

        async Task ClearTimestampPatternsAsync()
        {
            if (!_modelAdapter.ViewsUserConfirmedDeletionOfTimestampPatterns(TimestampPatterns)) return;

            TimestampPatterns.Clear();

            await Task.WhenAll
            (
                _modelAdapter.ViewsDisplayTimestampPatternsAsync(),
                SaveTimestampPatternsAsync()
            );
        }

        public async Task DeleteGuidPatternsAsync(ICollection<IGuidPattern> patterns)
        {
            // Nothing is removed for null or empty input or when at most one pattern exists, and
            // the filter below never removes a default pattern.
            if ((patterns == null) || (patterns.Count == 0) || (GuidPatterns.Count <= 1)) return;

            foreach (var p in patterns.Where(p => !p.IsDefaultPattern))
                GuidPatterns.Remove(p);

            await Task.WhenAll
            (
                _modelAdapter.ViewsDisplayGuidPatternsAsync(),
                SaveGuidPatternsAsync()
            );
        }

        async Task OnAutoMonitorClipboardChanged(ClipboardContentChangedEventArgs e)
        {
            // The observer's temporary auto-monitoring permission is turned off before the change
            // is handled.
            _clipboardObserver.TemporaryAllowAutoMonitoring = false;

            var currentClip = e.Clip;

            // A pending task replaces the incoming clip with a description text, which is also
            // written to the clipboard; the flag is then cleared, so the replacement happens once.
            if (autoMonitorTaskPending)
            {
                currentClip = new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(ModelTexts.autoMonitorTask_Desc()), null);
                await _clipboardObserver.WriteClipToClipboardAsync(currentClip, false);
                autoMonitorTaskPending = false;
            }

            // Enforce 100 images max.
            if (currentClip is ClipImage)
                if (HistoryCountWithOffsetCurrentClip() >= 99)
                    currentClip = new ClipLimitedImagesCount(ModelTexts.general_StatusHistory_LimitReached(), ModelTexts.general_StatusHistory_Reset());

            // Whether the clip was added decides whether the current-clip display is told that it
            // changed.
            bool needsAddingToHistory = await TryAddToHistory(currentClip);
            bool currentClipChanged = needsAddingToHistory;

            // SwitchAndPasteClip sets this flag before restoring the user's clip, so that change
            // keeps the filters and scroll position; the flag is consumed after one use.
            if (skipFilterResetOnNextClip)
            {
                skipFilterResetOnNextClip = false;
                await DisplayCurrentClipAsync(currentClipChanged);
            }
            else
            {
                await ResetAllFiltersAsync();
                await DisplayCurrentClipAsync(currentClipChanged);

                // Scroll to top of Clipboard or History lists after receiving new clipboard content.
                ScrollListToTop();
            }

            // History is saved on every change notification, whether or not a clip was added.
            await SaveHistoryAsync();
        }

        async Task SwitchAndPasteClip(IClip clipToChangeInClipboard)
        {
            // Ignore clips that are selected for internal switch operation.
            if (switchInProgress) return;
            // The flag is cleared in finally, so an exception in the clipboard sequence does not
            // block later switches.
            switchInProgress = true;
            try
            {
                // The clip now on the clipboard is kept so it can be written back after the paste.
                IClip currentSelectedClip = await _clipboardObserver.ReadClipFromClipboardAsync(false);

                // SwitchAsync(false) and SwitchAsync(true) bracket the temporary write, the paste
                // and the restore.
                await _clipboardObserver.SwitchAsync(false);

                await _clipboardObserver.WriteClipToClipboardAsync(clipToChangeInClipboard, true);

                await PasteCurrentClipboardAsync();

                // This is set before the restore write, so the handling of that clipboard change
                // skips the filter reset and the scroll.
                skipFilterResetOnNextClip = true;
                await _clipboardObserver.WriteClipToClipboardAsync(currentSelectedClip, true);

                await _clipboardObserver.SwitchAsync(true);
            }
            finally
            {
                switchInProgress = false;
            }
        }

        public async Task PasteCurrentClipboardAsync()
        {
            // A call made while a paste is running returns at once.
            if (pasteInProgress) return;
            pasteInProgress = true;
            try
            {
                // When this app's views are active, the last active app is reactivated first, so
                // the simulated Ctrl+V goes to it.
                if (_modelAdapter.ViewsActive)
                    lastActiveAppTracker.ReactivateLastActiveApp();
                keyboardSimulator.SimulateCtrlVSequence();
                await Return2DefaultOperationAsync();
            }
            finally
            {
                pasteInProgress = false;
            }
        }

        public async Task PasteClipAsync(IClip clipToPaste, CurrentClipboardSource source)
        {
            if (clipToPaste == null) return;

            // Without a recorded last active application there is no paste target, so nothing is
            // pasted and no event is reported.
            string sourceActiveApplication = lastActiveAppTracker.GetLastActiveApp();

            if (string.IsNullOrWhiteSpace(sourceActiveApplication)) return;

            await SwitchAndPasteClip(clipToPaste);

            // The event is still reported if SwitchAndPasteClip returned early because a switch
            // was already in progress.
            appEventReporter.ReportAppEvent(ModelTexts.engine_AppEvent_SendToPaste(), source.ToString(), "", 0);
        }

        public async Task DeleteFavoriteClipsAsync(ICollection<IClip> clips)
        {
            if ((clips == null) || (clips.Count == 0)) return;

            bool clearCurrentClipBecauseIsFavorite = false;

            // Each clip's associated data is deleted before the clip leaves Favorites, and the
            // current-clip check stops running once a match is found.
            foreach (var li in clips)
            {
                await li.DeleteAssociatedDataAsync();
                Favorites.Remove(li);
                ClearFavoriteReferences(li);
                if ((!clearCurrentClipBecauseIsFavorite) && IsCurrentClip(li))
                    clearCurrentClipBecauseIsFavorite = true;
            }

            // The current-clip view is refreshed only when a deleted favorite was the current
            // clip, and this happens before the lists are redisplayed.
            if (clearCurrentClipBecauseIsFavorite)
                await _modelAdapter.ViewsDisplayCurrentClipAsync();

            // History is redisplayed and saved along with favorites once references to the deleted
            // favorites have been cleared.
            await Task.WhenAll
            (
                _modelAdapter.ViewsDisplayHistoryAsync(),
                _modelAdapter.ViewsDisplayFavoritesAsync(),
                SaveHistoryAsync(),
                SaveFavoritesAsync()
            );
        }
    }
}
