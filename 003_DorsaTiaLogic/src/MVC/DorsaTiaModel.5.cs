using DorsaTia.AppBase;
using DorsaTia.Logic.Assemblies;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Csv;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.FileLists;
using DorsaTia.Logic.Filters;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Messaging;
using DorsaTia.Logic.Persistence;
using DorsaTia.Logic.ProgramVersions;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Trace;
using DorsaTia.Logic.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        /// <summary>
        /// When a filter is active only the visible clips are removed, so hidden history survives
        /// the clear.
        /// </summary>
        async Task ClearHistoryAsync()
        {
            bool historyIsFiltered = HistoryFiltered.Count < History.Count;

            if (!viewsController.ViewsUserConfirmedDeletionOfHistoryClips(HistoryFiltered, historyIsFiltered))
                return;

            if (historyIsFiltered)
            {
                foreach (var li in HistoryFiltered)
                    History.Remove(li);
                // The filters are reset afterwards so the list does not stay narrowed to clips
                // that no longer exist.
                await ResetAllFiltersAsync();
            }
            else
            {
                History.Clear();
            }

            await Task.WhenAll
            (
                viewsController.ViewsDisplayHistoryAsync(),
                OnHistoryChangedAsync()
            ); ;
        }

        async Task ClearTimestampPatternsAsync()
        {
            if (!viewsController.ViewsUserConfirmedDeletionOfTimestampPatterns(TimestampPatterns)) return;

            TimestampPatterns.Clear();

            await Task.WhenAll
            (
                viewsController.ViewsDisplayTimestampPatternsAsync(),
                OnTimestampPatternsChangedAsync()
            );
        }

        async Task DeleteGuidPatternsAsync(ICollection<IGuidPattern> patterns)
        {
            // Returns early when nothing is given or at most one pattern remains; default patterns
            // are never removed.
            if ((patterns == null) || (patterns.Count == 0) || (GuidPatterns.Count <= 1)) return;

            foreach (var p in patterns.Where(p => !p.IsDefaultPattern))
                GuidPatterns.Remove(p);

            await Task.WhenAll
            (
                viewsController.ViewsDisplayGuidPatternsAsync(),
                OnGuidPatternsChangedAsync()
            );
        }

        async void OnAutoMonitorClipboardChanged(ClipboardContentChangedEventArgs e)
        {
            // Automatic monitoring is allowed only temporarily, so it is switched off as soon as
            // one change arrives.
            engine.TemporaryAllowAutoMonitoring = false;

            var currentClip = e.Clip;

            // A pending auto-monitor task replaces the incoming clip with a text clip and writes
            // it to the clipboard.
            if (autoMonitorTaskPending)
            {
                currentClip = new ClipText(word.autoMonitorTask_Id(), new StringDorsaTia(word.autoMonitorTask_Desc()), null);
                await engine.WriteClipToClipboardAsync(currentClip, false);
                autoMonitorTaskPending = false;
            }

            // Enforce 100 images max.
            if (currentClip is ClipImage)
                if (ImagesCountRelevantForFiltering() >= 99)
                    currentClip = new ClipLimitedImagesCount(word.general_StatusHistory_LimitReached(), word.general_StatusHistory_Reset());

            bool needsAddingToHistory = await CurrentClipboardSourceIncludedInFilterAsync(currentClip);
            bool currentClipChanged = needsAddingToHistory;

            // A change caused by restoring the clipboard after a switch-and-paste keeps the user's
            // filters and scroll position.
            if (skipFilterResetOnNextClip)
            {
                skipFilterResetOnNextClip = false;
                await AddCurrentClipboardToHistoryAsync(currentClipChanged);
            }
            else
            {
                await ResetAllFiltersAsync();
                await AddCurrentClipboardToHistoryAsync(currentClipChanged);

                // Scroll to top of Clipboard or History lists after receiving new clipboard content.
                ScrollListToTop();
            }

            await OnHistoryChangedAsync();
        }

        /// <summary>
        /// Paste the chosen clip, then write the previous clipboard content back so the user's
        /// clipboard looks untouched.
        /// </summary>
        async void SwitchAndPasteClip(IClip clipToChangeInClipboard)
        {
            // Ignore clips that are selected for internal switch operation.
            if (switchInProgress) return;
            switchInProgress = true;
            // Read before switching, because the switch changes which clipboard the engine reads.
            IClip currentSelectedClip = await engine.ReadClipFromClipboardAsync(false);

            await engine.SwitchAsync(false);

            await engine.WriteClipToClipboardAsync(clipToChangeInClipboard, true);

            await PasteCurrentClipboardAsync();

            // Set before the restore write so the resulting change event does not reset filters.
            skipFilterResetOnNextClip = true;
            await engine.WriteClipToClipboardAsync(currentSelectedClip, true);

            await engine.SwitchAsync(true);

            switchInProgress = false;
        }

        async Task PasteToLastActiveAppAsync()
        {
            // A repeated request while a paste is running is ignored rather than queued.
            if (pasteInProgress) return;
            pasteInProgress = true;
            // When the app's own views have focus, the target application must be brought back
            // before Ctrl+V is sent.
            if (viewsController.ViewsActive)
                lastActiveAppTracker.ReactivateLastActiveApp();
            keyboardSimulator.SimulateCtrlVSequence();
            await FinishPasteAsync();
            pasteInProgress = false;
        }

        async Task SendClipToPasteAsync(IClip clipToPaste, CurrentClipboardSource source)
        {
            if (clipToPaste == null) return;

            string sourceActiveApplication = lastActiveAppTracker.GetLastActiveApp();

            // Nothing is pasted when no last active application is known.
            if (string.IsNullOrWhiteSpace(sourceActiveApplication)) return;

            SetClipboardClip(clipToPaste);
            await FinishPasteAsync();

            appEventReporter.ReportAppEvent(word.engine_AppEvent_SendToPaste(), source.ToString(), "", 0);

            ForceResetStatus();
        }

        async Task DeleteFavoriteClipsAsync(ICollection<IClip> clips)
        {
            if ((clips == null) || (clips.Count == 0)) return;

            bool clearCurrentClipBecauseIsFavorite = false;

            foreach (var li in clips)
            {
                await li.DeleteAssociatedDataAsync();
                Favorites.Remove(li);
                RestoreDefaultStatusColors(li);
                // Only the first match needs recording; the current clip view is redrawn at most
                // once after the loop.
                if ((!clearCurrentClipBecauseIsFavorite) && IsCurrentClipFavorite(li))
                    clearCurrentClipBecauseIsFavorite = true;
            }

            if (clearCurrentClipBecauseIsFavorite)
                await viewsController.ViewsDisplayCurrentClipAsync();

            await Task.WhenAll
            (
                viewsController.ViewsDisplayHistoryAsync(),
                viewsController.ViewsDisplayFavoritesAsync(),
                OnHistoryChangedAsync(),
                OnFavoritesChangedAsync()
            );
        }
    }
}
