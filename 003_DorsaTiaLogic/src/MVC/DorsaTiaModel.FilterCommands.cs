/*
 * Stores each filter value (text, time, clip type, favorites only) in its backing field, asks the
 * model adapter to redraw that filter's control, signals whether any filter is active, then
 * refreshes the clip lists. The reset helpers clear one filter and can skip the list refresh. The
 * GUID commands wrap a generated GUID in a clip and pass it to the clipboard paste paths.
 * HideOrDeactivateViewsAsync either refocuses the last active app or hides the views, depending on
 * the stay-on-top flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using static DorsaTia.Logic.ControlsBase.FilterTimeBase;
using DorsaTia.Logic.Guids;

using DorsaTia.Logic.Base;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        #region Commands

        async public Task ApplyFilterTextAsync(string text)
        {
            // Reports only on the first keystroke into an empty filter: "" to "a" reports, but "a"
            // to "ab" or "ab" to "" does not.
            if (string.IsNullOrEmpty(TextFilter) && text.Length == 1)
                appEventReporter.ReportAppEvent("Value.NotEmptyToEmpty", "FilterText", null, 0);

            // The field is assigned before the adapter calls, which take no filter argument.
            _TextFilter = text;
            await _modelAdapter.ViewsDisplayTextFilterAsync();
            await _modelAdapter.ViewsSignalAnyFilterIsActive(IsAnyFilterIsActive());
            // History and favorites refresh concurrently, and both must finish before this task
            // completes.
            await Task.WhenAll(_modelAdapter.ViewsDisplayHistoryAsync(), _modelAdapter.ViewsDisplayFavoritesAsync());

        }

        async public Task GenerateCustomGuidAndPasteAsync(IGuidPattern pattern)
        {

            var clip_guid = guidGenerator.GenerateCustomGuid(pattern);
            // The clip is built as Unicode text so it can go through the same clipboard path as
            // any other text clip.
            var clip_as_Iclip = new ClipGuid(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(clip_guid), null);
            await WriteToClipboardAndPasteItAsync(clip_as_Iclip, CurrentClipboardSource.Guids, false);
        }
        async public Task GenerateCustomGuidAndQuickSendAsync(IGuidPattern pattern)
        {

            var clip_guid = guidGenerator.GenerateCustomGuid(pattern);
            var clip_as_Iclip = new ClipGuid(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(clip_guid), null);
            await PasteClipAsync(clip_as_Iclip, CurrentClipboardSource.Guids);


        }


        #endregion

        async public Task ApplyFilterTimeAsync(TimeFilterValues filter)
        {
            // Reports only when leaving All for a specific range; switching between two ranges or
            // returning to All is not reported.
            if (TimeFilter == TimeFilterValues.All && filter != TimeFilterValues.All)
                appEventReporter.ReportAppEvent("Value.NotEmptyToEmpty", "FilterTime", null, 0);

            _TimeFilter = filter;
            await _modelAdapter.ViewsDisplayTimeFilterAsync();
            await _modelAdapter.ViewsSignalAnyFilterIsActive(IsAnyFilterIsActive());
            await Task.WhenAll(_modelAdapter.ViewsDisplayHistoryAsync(), _modelAdapter.ViewsDisplayFavoritesAsync());

        }
        async public Task HideOrDeactivateViewsAsync()
        {
            // When the views stay on top, focus goes back to the previously active app and the
            // views stay as they are; otherwise the views are hidden.
            if (_stayOnTop)
            {
                lastActiveAppTracker.ReactivateLastActiveApp();


            }

            else
                await HideViewsAsync();


        }


        #region controller  methods
        async public Task SetClipTypeFilter(ClipType type)
        {
            // Unlike the text and time filters, this reports on every non-All choice, including a
            // repeat of the current one, and passes the type name.
            if (type != ClipType.All)
                appEventReporter.ReportAppEvent("Value.NotEmptyToEmpty", "FilterClipType", type.ToString(), 0);

            _ClipTypeFilter = type;
            await _modelAdapter.ViewsDisplayClipTypeFilterAsync();
            await _modelAdapter.ViewsSignalAnyFilterIsActive(IsAnyFilterIsActive());

            await Task.WhenAll(_modelAdapter.ViewsDisplayHistoryAsync(), _modelAdapter.ViewsDisplayFavoritesAsync());

        }

        async public Task SetFilterFavoritesOnlyAsync()
        {

            appEventReporter.ReportAppEvent("Value.NotEmptyToEmpty", "FilterFavoritesOnly", null, 0);
            // Only the history list is refreshed here; no filter control is redrawn and favorites
            // are left as they are.
            _FavoritesFilter = true;
            await _modelAdapter.ViewsSignalAnyFilterIsActive(IsAnyFilterIsActive());

            await _modelAdapter.ViewsDisplayHistoryAsync();
        }

        #endregion

        #region Commands helpers

        async public Task<bool> ResetTextFilterAsync(bool display_clips)
        {
            // Returns false without touching the views, so the caller can tell whether anything
            // changed.
            if (!IsTextFilterSet())
                return false;
            _TextFilter = string.Empty;
            await _modelAdapter.ViewsDisplayTextFilterAsync();
            // The false signal is sent only when no other filter remains active; otherwise the
            // active signal is left as it was.
            if (!IsAnyFilterIsActive())
                await _modelAdapter.ViewsSignalAnyFilterIsActive(false);
            // With false, the lists keep showing results for the old filter until a later refresh.
            if (display_clips)
                await Task.WhenAll(_modelAdapter.ViewsDisplayHistoryAsync(), _modelAdapter.ViewsDisplayFavoritesAsync());
            return true;
        }

        async public Task<bool> ResetTimeFilterAsync(bool display_clips)
        {
            if (!IsTimeFilterSet())
                return false;
            // All is the time filter's unset value, the same value ApplyFilterTimeAsync treats as
            // no filter.
            _TimeFilter = TimeFilterValues.All;
            await _modelAdapter.ViewsDisplayTimeFilterAsync();
            if (!IsAnyFilterIsActive())
                await _modelAdapter.ViewsSignalAnyFilterIsActive(false);
            if (display_clips)
                await Task.WhenAll(_modelAdapter.ViewsDisplayHistoryAsync(), _modelAdapter.ViewsDisplayFavoritesAsync());
            return true;
        }
        #endregion

    }
}
