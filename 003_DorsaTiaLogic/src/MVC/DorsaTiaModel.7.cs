using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Types;
namespace DorsaTia.Logic.MVC {
  public partial class DorsaTiaModel : IDorsaTiaModel {

    public async Task<bool> SignalAnyFilterIsActiveAsync() {
      var anyReset = await ResetTextFilterAsync(false);
      // Each reset runs even after an earlier one returned true, because |= is not
      // short-circuiting; refresh is false so the views redraw once below.
      anyReset |= await ResetFavoritesFilterAsync(false);
      anyReset |= await ResetClipTypeFilterAsync(false);
      anyReset |= await ResetTimeFilterAsync(false);
      if(anyReset) {
        await Task.WhenAll(
          viewsController.ViewsDisplayHistoryAsync(),
          viewsController.ViewsDisplayFavoritesAsync()
        );
        eventReporter.ReportAppEvent("SignalAnyFilterIsActiveAsync", "Display History/Favorites");
      }
      // This runs whether or not anything was reset, so the indicator is always refreshed.
      await viewsController.ViewsSignalAnyFilterIsActive();
      return anyReset;
    }

    public async Task MakeCopyOfHistoryClipAsync(IClip clip) {
      // The clone is a snapshot taken before the edit form changes the clip; it is used to find
      // the stored copy and to check the clipboard.
      var clone = await clip.CloneAsync();
      await viewsController.ViewsShowEditClipFormAsync(clip);
      await Task.WhenAll(
        viewsController.ViewsDisplayFavoritesAsync(),
        SyncFavoritesAsync()
      );
      var src = History.GetClone(clone);
      if(null != src) {
        var index = ((IList<IClip>)History).IndexOf(src);
        var newClip = await clip.CloneAsync();
        // History's indexer is addressed from the other end: slot Count - 1 - index. With 5 clips
        // and the match at index 1, slot 3 is replaced.
        History[((ICollection<IClip>)History).Count - 1 - index] = newClip;
        await Task.WhenAll(
          viewsController.ViewsDisplayHistoryAsync(),
          SyncHistoryAsync()
        );
      }
      // The clipboard is rewritten only when it held the clip as it was before editing.
      if(CurrentClipboard.CurrentClip.Equals(clone)) {
        await clipboardWriter.WriteClipToClipboardAsync(clip);
      }
    }

    public async Task<bool> ResetClipTypeFilterAsync(bool refresh) {
      if(!IsClipTypeFilterIsActive()) {
        return false;
      }
      SetClipTypeFilter(ClipType.All);
      await viewsController.ViewsDisplayClipTypeFilterAsync();
      // The indicator is updated only once no filter is left active.
      if(!IsAnyFilterIsActive()) {
        await viewsController.ViewsSignalAnyFilterIsActive();
      }
      if(refresh) {
        await Task.WhenAll(
          viewsController.ViewsDisplayHistoryAsync(),
          viewsController.ViewsDisplayFavoritesAsync()
        );
      }
      return true;
    }

    public async Task MakeCopyOfFavoritesClipAsync(IClip clip) {
      var clone = await clip.CloneAsync();
      await viewsController.ViewsShowEditClipFormAsync(clip);
      await Task.WhenAll(
        viewsController.ViewsDisplayHistoryAsync(),
        SyncHistoryAsync()
      );
      var src = Favorites.GetClone(clone);
      if(null != src) {
        // Favorites is indexed straight, unlike History, so the found index is the slot that gets
        // replaced.
        var index = ((Collection<IClip>)Favorites).IndexOf(src);
        var newClip = await clip.CloneAsync();
        ((Collection<IClip>)Favorites)[index] = newClip;
        await Task.WhenAll(
          viewsController.ViewsDisplayFavoritesAsync(),
          SyncFavoritesAsync()
        );
      }
    }

    public async Task<bool> ResetFavoritesFilterAsync(bool refresh) {
      if(!IsFavoritesFilterIsActive()) {
        return false;
      }
      SetFavoritesFilter(false);
      await viewsController.ViewsDisplayFavoritesFilterAsync();
      if(!IsAnyFilterIsActive()) {
        await viewsController.ViewsSignalAnyFilterIsActive();
      }
      if(refresh) {
        // Only History is redrawn here, even though the favourites filter changed.
        await viewsController.ViewsDisplayHistoryAsync();
      }
      return true;
    }

    public async Task MakeVisibleFromQrGeneratorAsync(IGuidPattern guidPattern) {
      var value = guidGenerator.GenerateCustomGuid(guidPattern);
      var clip = new ClipGuid("GUID-QR", new StringDorsaTia(value), "QR");
      await WriteToClipboardAsync(clip, CurrentClipboardSource.Guids);
    }
  }
}
