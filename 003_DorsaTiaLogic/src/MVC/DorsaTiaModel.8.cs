using System;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Logic.ControlsBase.Filter;
using static DorsaTia.Logic.ControlsBase.FilterTimeBase;
using DorsaTia.Logic.Guids;

using DorsaTia.Logic.ClipTypeSelection;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Media;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        #region Commands

        async public Task ApplyFilterTextAsync(string text)
        {
            // Telemetry fires only when the filter goes from empty to a one-character text, so it
            // is counted once when the user starts typing rather than on every keystroke.
            if (string.IsNullOrEmpty(TextFilter) && text.Length == 1)
                telemetry.ReportAppEvent("Value.NotEmptyToEmpty", "FilterText", null, 0);

            // The filter is stored before any view refresh, because the display calls below read
            // the current filter state.
            SetTextFilter(text);
            await views_controller.ViewsDisplayTextFilterAsync();
            // The active-filter signal is sent before the lists are redrawn, so the indicator
            // already matches the new filter when the clips appear.
            await views_controller.ViewsSignalAnyFilterIsActive(IsHistoryOrFavorites());
            // History and favourites are independent views, so they are refreshed concurrently and
            // the method finishes only when both are done.
            await Task.WhenAll(views_controller.ViewsDisplayHistoryAsync(), views_controller.ViewsDisplayFavoritesAsync());

        }

        async public Task GenerateCustomGuidAsync(IGuidPattern pattern)
        {
            var clip_guid = guid_generator.GenerateCustomGuid(pattern);
            var clip_as_Iclip = new ClipGuid("FilterText", new StringDorsaTia(clip_guid), null);
            await WriteToClipboardAsync(clip_as_Iclip, CurrentClipboardSource.Guids, false);



        }
        async public Task GenerateCustomGuidAndPasteAsync(IGuidPattern pattern)
        {

            var clip_guid = guid_generator.GenerateCustomGuid(pattern);
            var clip_as_Iclip = new ClipGuid("FilterText", new StringDorsaTia(clip_guid), null);
            await WriteToClipboardAndPasteItAsync(clip_as_Iclip, CurrentClipboardSource.Guids, false);
        }
        async public Task GenerateCustomGuidAndQuickSendAsync(IGuidPattern pattern)
        {

            var clip_guid = guid_generator.GenerateCustomGuid(pattern);
            var clip_as_Iclip = new ClipGuid("FilterText", new StringDorsaTia(clip_guid), null);
            // Unlike the other GUID commands, this pastes the clip without first writing it to the
            // clipboard.
            await PasteClipAsync(clip_as_Iclip, CurrentClipboardSource.Guids);


        }

        async public Task GenerateGuidAsync()
        {

            var guid = guid_generator.GenerateGuid();
            var clip_guid = new ClipGuid("FilterText", new StringDorsaTia(guid), "Guid");
            await WriteToClipboardAsync(clip_guid, CurrentClipboardSource.Guids, false);



        }


        #endregion

        async public Task ApplyFilterTimeAsync(TimeFilterValues filter)
        {
            // Reported only on the change from All to a specific range, not when switching between
            // ranges or back to All.
            if (TimeFilter == TimeFilterValues.All && filter != TimeFilterValues.All)
                telemetry.ReportAppEvent("Value.NotEmptyToEmpty", "FilterTime", null, 0);

            SetTimeFilter(filter);
            await views_controller.ViewsDisplayTimeFilterAsync();
            await views_controller.ViewsSignalAnyFilterIsActive(IsHistoryOrFavorites());
            await Task.WhenAll(views_controller.ViewsDisplayHistoryAsync(), views_controller.ViewsDisplayFavoritesAsync());

        }
        async public Task ReactToAppHasToBeHiddingAsync()
        {
            // When the user has pinned or unpinned, focus goes back to the previously active app
            // and the views stay as they are; otherwise the views are hidden.
            if (user_has_pinned_or_unpinned || is_pinned)
            {
                app_switcher.ReactivateLastActiveApp();


            }

            else
                await HideViewsAsync();


        }


        #region controller  methods
        async public Task SetClipTypeFilter(ClipType type)
        {
            if (type != ClipType.All)
                telemetry.ReportAppEvent("Value.NotEmptyToEmpty", "FilterClipType", type.ToString(), 0);

            SetClipTypeFilter_(type);
            await views_controller.ViewsDisplayClipTypeFilterAsync();
            await views_controller.ViewsSignalAnyFilterIsActive(IsHistoryOrFavorites());

            await Task.WhenAll(views_controller.ViewsDisplayHistoryAsync(), views_controller.ViewsDisplayFavoritesAsync());

        }

        async public Task SetFilterFavoritesOnlyAsync()
        {

            // Reported on every call, with no check that favourites-only was already on.
            telemetry.ReportAppEvent("Value.NotEmptyToEmpty", "FilterFavoritesOnly", null, 0);
            SetFilterFavoritesOnly(true);
            await views_controller.ViewsSignalAnyFilterIsActive(IsHistoryOrFavorites());

            // Only the history list is redrawn here, while the other filters redraw favourites as
            // well.
            await views_controller.ViewsDisplayHistoryAsync();
        }

        #endregion

        #region Commands helpers

        async public Task<bool> ResetTextFilterAsync(bool display_clips)
        {
            // Returns false without touching the views when no text filter is set, so callers can
            // tell whether anything was reset.
            if (!IsTextFilterSet())
                return false;
            SetTextFilter(string.Empty);
            await views_controller.ViewsDisplayTextFilterAsync();
            // The filter indicator is cleared only if no other filter remains active.
            if (!IsHistoryOrFavorites())
                await views_controller.ViewsSignalAnyFilterIsActive(false);
            // Callers resetting several filters can pass false and redraw the lists once at the
            // end.
            if (display_clips)
                await Task.WhenAll(views_controller.ViewsDisplayHistoryAsync(), views_controller.ViewsDisplayFavoritesAsync());
            return true;
        }

        async public Task<bool> ResetTimeFilterAsync(bool display_clips)
        {
            if (!IsTimeFilterSet())
                return false;
            SetTimeFilter(TimeFilterValues.All);
            await views_controller.ViewsDisplayTimeFilterAsync();
            if (!IsHistoryOrFavorites())
                await views_controller.ViewsSignalAnyFilterIsActive(false);
            if (display_clips)
                await Task.WhenAll(views_controller.ViewsDisplayHistoryAsync(), views_controller.ViewsDisplayFavoritesAsync());
            return true;
        }
        #endregion

    }
}
