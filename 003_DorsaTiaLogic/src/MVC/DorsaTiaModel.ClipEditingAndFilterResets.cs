/*
 * Resets the model's clip filters, applies edits from the clip edit form back to History or
 * Favorites, and puts a generated GUID on the clipboard. Each reset method clears one filter,
 * redraws its filter control and can redraw both lists. The combined reset turns that redraw off,
 * so the lists redraw at most once. Edits use a pre-edit clone to find the stored entry, replace
 * it, then redisplay and save the list.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Types;
namespace DorsaTia.Logic.MVC {
  public partial class DorsaTiaModel : IDorsaTiaModel {

    /// <summary>
    /// The |= keeps every reset running even after an earlier one returns true, and the lists
    /// redraw here only if some filter was cleared.
    /// </summary>
    public async Task<bool> SignalAnyFilterIsActiveAsync() {
      var anyReset = await ResetTextFilterAsync(false);
      anyReset |= await ResetFavoritesFilterAsync(false);
      anyReset |= await ResetClipTypeFilterAsync(false);
      anyReset |= await ResetTimeFilterAsync(false);
      if(anyReset) {
        await Task.WhenAll(
          _modelAdapter.ViewsDisplayHistoryAsync(),
          _modelAdapter.ViewsDisplayFavoritesAsync()
        );
        appEventReporter.ReportAppEvent("SignalAnyFilterIsActiveAsync", "Display History/Favorites");
      }
      // Views get the filter state after the resets, even when nothing was reset.
      await _modelAdapter.ViewsSignalAnyFilterIsActive(IsAnyFilterIsActive());
      return anyReset;
    }

    public async Task EditHistoryClipAsync(IClip clip) {
      // This clone is taken before the form edits clip, so it still matches the stored entry and
      // the clipboard content.
      var clone = await clip.CloneAsync();
      await _modelAdapter.ViewsShowEditClipFormAsync(clip);
      await Task.WhenAll(
        _modelAdapter.ViewsDisplayFavoritesAsync(),
        SaveFavoritesAsync()
      );
      var src = History.GetClone(clone);
      if(null != src) {
        var index = History.IndexOf(src);
        var newClip = (IClip)await clip.CloneAsync();
        History[History.Count - 1 - index] = newClip;
        await Task.WhenAll(
          _modelAdapter.ViewsDisplayHistoryAsync(),
          SaveHistoryAsync()
        );
      }
      // The edited clip goes back to the clipboard only if its pre-edit version was the current
      // clipboard clip.
      if(clone.Equals(CurrentClipboard.CurrentClip)) {
        await _clipboardObserver.WriteClipToClipboardAsync(clip);
      }
    }

    public async Task<bool> ResetClipTypeFilterAsync(bool refresh) {
      if(!IsClipTypeFilterIsActive()) {
        return false;
      }
      _ClipTypeFilter = ClipType.All;
      await _modelAdapter.ViewsDisplayClipTypeFilterAsync();
      // Views are told that no filter is on only when no other filter is still active.
      if(!IsAnyFilterIsActive()) {
        await _modelAdapter.ViewsSignalAnyFilterIsActive(false);
      }
      if(refresh) {
        await Task.WhenAll(
          _modelAdapter.ViewsDisplayHistoryAsync(),
          _modelAdapter.ViewsDisplayFavoritesAsync()
        );
      }
      return true;
    }

    public async Task EditFavoriteClipAsync(IClip clip) {
      var clone = await clip.CloneAsync();
      await _modelAdapter.ViewsShowEditClipFormAsync(clip);
      // The other list is redisplayed and saved first, before the Favorites entry is replaced.
      await Task.WhenAll(
        _modelAdapter.ViewsDisplayHistoryAsync(),
        SaveHistoryAsync()
      );
      var src = Favorites.GetClone(clone);
      if(null != src) {
        var index = Favorites.IndexOf(src);
        var newClip = (IClip)await clip.CloneAsync();
        Favorites[index] = newClip;
        await Task.WhenAll(
          _modelAdapter.ViewsDisplayFavoritesAsync(),
          SaveFavoritesAsync()
        );
      }
    }

    public async Task<bool> ResetFavoritesFilterAsync(bool refresh) {
      if(!IsFavoritesFilterIsActive()) {
        return false;
      }
      _FavoritesFilter = false;
      await _modelAdapter.ViewsDisplayFavoritesFilterAsync();
      if(!IsAnyFilterIsActive()) {
        await _modelAdapter.ViewsSignalAnyFilterIsActive(false);
      }
      if(refresh) {
        await Task.WhenAll(
          _modelAdapter.ViewsDisplayHistoryAsync(),
          _modelAdapter.ViewsDisplayFavoritesAsync()
        );
      }
      return true;
    }

    public async Task MakeVisibleFromQrGeneratorAsync(IGuidPattern guidPattern) {
      var value = guidGenerator.GenerateCustomGuid(guidPattern);
      // The GUID string is wrapped as a clip labelled "QR" and written with the Guids source.
      var clip = new ClipGuid(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(value), "QR");
      await WriteToClipboardAsync(clip, CurrentClipboardSource.Guids);
    }
  }
}
