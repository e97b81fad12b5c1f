/*
 * Handles user actions on clipboard history, favorites, GUID patterns and timestamp patterns, and
 * loads saved metadata and history. Each mutating method first changes the in-memory collections
 * or clipboard state. It then refreshes the affected views through _modelAdapter while the
 * matching Save method persists the change, the two running concurrently. Deletions ask the views
 * for confirmation first and do nothing if declined. Loaders empty the target collection before
 * filling it and fall back to built-in defaults when the serializer returns nothing.
 */
using System;
using System.Threading.Tasks;
using DorsaTia.AppBase;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.MVC
{
    public partial class DorsaTiaModel : IDorsaTiaModel
    {
        #region Common IDorsaTiaModel methods
        #region History/favorite mgmt

        public async Task TogglePinAsync(IClip clip)
        {
            if (clip == null)
                return;
            // The reported action reflects the state before the toggle, so a clip that is
            // currently pinned reports "Unset".
            appEventReporter.ReportAppEvent("Toggle favorite", clip.Pinned ? "Unset" : "Set");

            History.TogglePrioritized(clip);
            // The view refresh and the save run at the same time, with no ordering between them.
            await Task.WhenAll(_modelAdapter.ViewsDisplayHistoryAsync(), SaveHistoryAsync());
        }

        public async Task ClearCurrentClipboardAsync()
        {
            // Nothing happens when there is no current clip or when it is a meta clip, so meta
            // clips stay on the clipboard.
            if (CurrentClipboard.CurrentClip == null || CurrentClipboard.CurrentClip.IsMetaClip)
                return;

            CurrentClipboard.CurrentClip = new ClipEmpty();
            _clipboardObserver.ClearClipboard();
            await Task.WhenAll(_modelAdapter.ViewsDisplayCurrentClipAsync(), SaveHistoryAsync());
        }

        public async Task DeleteFavoritesAsync()
        {
            if (!_modelAdapter.ViewsUserConfirmedDeletionOfFavorites(Favorites))
                return;

            foreach (IClip clip in Favorites)
            {
                clip.DeleteAssociatedDataAsync();
                // The flag is cleared on each clip object because the history view is refreshed
                // below and may still show these same clips.
                clip.IsFavorite = false;
            }
            Favorites.Clear();
            await Task.WhenAll(_modelAdapter.ViewsDisplayHistoryAsync(), _modelAdapter.ViewsDisplayFavoritesAsync(), SaveFavoritesAsync());
        }
        #endregion
        #region Clipboard

        public async Task WriteToClipboardAndPasteItAsync(IClip clip, CurrentClipboardSource source, bool allowAutoMonitoring = false)
        {
            // Unknown is passed so the inner call reports no event, and a single event with the
            // real source is reported after the paste. If the clip is already current, nothing is
            // written, but the paste still happens.
            await WriteToClipboardAsync(clip, CurrentClipboardSource.Unknown, allowAutoMonitoring);
            await PasteCurrentClipboardAsync();
            appEventReporter.ReportAppEvent("New current clip", source.ToString(), "Success");
        }

        public async Task WriteToClipboardAsync(IClip clip, CurrentClipboardSource source, bool allowAutoMonitoring = false)
        {
            if (clip == null || IsCurrentClip(clip))
                return;

            // This moves the one-shot flag from the clip to the model, so a later write of the
            // same clip does not suppress scrolling again.
            if (clip.PreventScrollToTop)
            {
                clip.PreventScrollToTop = false;
                _scrollToTopPrevented = true;
            }
            _clipboardObserver.TemporaryAllowAutoMonitoring = allowAutoMonitoring;
            // This is set before the write, so the clipboard change caused by this write is
            // flagged to be ignored.
            _clipboardObserver.IgnoreNextClip = true;
            // The clip is added to history before it reaches the system clipboard.
            await TryAddToHistory(clip);
            await _clipboardObserver.WriteClipToClipboardAsync(clip, false);
            await Task.WhenAll(DisplayCurrentClipAsync(true), SerializeMetaDataAsync(), SaveHistoryAsync());
            if (source != CurrentClipboardSource.Unknown)
            {
                appEventReporter.ReportAppEvent("New current clip", source.ToString(), "New clip");
            }
            ScrollListToTop();
        }
        #endregion
        #region Timestamps

        public async Task LoadTimestampPatternsAsync()
        {
            TimestampPatterns.Clear();
            SortableCollection<TimestampPattern> patterns = await _dorsaTiaSerializer.DeserializeAsync<SortableCollection<TimestampPattern>>(Constants.TIMESTAMP_FILE_NAME, Constants.DATA_FOLDER_NAME);
            // A null or empty result seeds two default patterns, and the second pattern's example
            // is built from the current year, month and day joined as plain integers.
            if ((patterns == null) || (patterns.Count == 0))
            {
                TimestampPatterns.Add(new TimestampPattern("HHmmss", "000102"));
                TimestampPatterns.Add(new TimestampPattern("yyyyMMdd", $"{DateTime.Now.Year}{DateTime.Now.Month}{DateTime.Now.Day}"));
                return;
            }

            // Any pattern whose Add throws IndexOutOfRangeException is skipped, and the remaining
            // patterns still load.
            foreach (TimestampPattern pattern in patterns)
                try
                {
                    TimestampPatterns.Add(pattern);
                }
                catch (IndexOutOfRangeException)
                {
                }
        }
        #endregion
        #region GUIDs

        public async Task DeleteGuidPatternsAsync()
        {
            // If the user declines, the patterns are neither cleared nor saved.
            if (!_modelAdapter.ViewsUserConfirmedDeletionOfGuidPatterns(GuidPatterns))
                return;
            GuidPatterns.Clear();
            await Task.WhenAll(_modelAdapter.ViewsDisplayGuidPatternsAsync(), SaveGuidPatternsAsync());
        }
        #endregion
        #region File load/save

        public async Task LoadMetaDataAsync()
        {
            // A missing file yields fresh default metadata, so MetaData is never null after
            // loading.
            MetaData = await _dorsaTiaSerializer.DeserializeAsync<MetaData>(Constants.METADATA_FILE_NAME, Constants.DATA_FOLDER_NAME) ?? new MetaData();
        }

        public async Task LoadHistoryAsync()
        {
            History.Clear();
            ReversedQueue<Clip> history = await _dorsaTiaSerializer.DeserializeAsync<ReversedQueue<Clip>>(Constants.HISTORY_FILE_NAME, Constants.DATA_FOLDER_NAME);
            // HasSerializedHistoryBeenLoaded is set here only on this path, and the eight seeded
            // text clips replace the saved history.
            if (history == null)
            {
                HasSerializedHistoryBeenLoaded = true;
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("History file - Single click to paste")));
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("Auto monitoring of clipboard")));
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("Current clip")));
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("GUID and time stamps")));
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("Notepad message for iOS")));
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("Paste full message via tooltip")));
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("Full message with formatting for iOS added")));
                History.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("Help and additional tips")));
                return;
            }
            foreach (Clip item in history)
                try
                {
                    History.Add(item);
                    // An image clip's GUID is recorded only after Add succeeds, so a clip skipped
                    // by the catch leaves no entry in _imageGuids.
                    if (item is ClipImage)
                        _imageGuids.Add(((ImageDorsaTia)item.Content).Guid);
                }
                catch (IndexOutOfRangeException)
                {
                }
        }
        #endregion
        #endregion
    }
}
