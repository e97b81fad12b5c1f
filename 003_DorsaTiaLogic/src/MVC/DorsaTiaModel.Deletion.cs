/*
 * Handles deleting history clips, favorites, timestamp patterns and GUID patterns, plus refreshing
 * views and reading or writing the current clip. Each delete removes items from an in-memory
 * collection, then refreshes the matching view and saves the collection, usually both at once
 * through Task.WhenAll. Deleting a favorite moves it into history and saves both lists before
 * image cleanup starts. Clipboard reads and current-clip edits go through the clipboard observer
 * and then redisplay the current clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.Logic.MVC
{
	public partial class DorsaTiaModel : IDorsaTiaModel
	{
		public async Task DeleteFavoriteClipAsync(IClip clip)
		{
			if (clip != null)
			{
				Favorites.Remove(clip);
				await _modelAdapter.ViewsDisplayFavoritesAsync();
				// The removed favorite is added to history only after the favorites view has been
				// redisplayed.
				AddToHistory(clip);
				await Task.WhenAll(
									SaveFavoritesAsync(),
									SaveHistoryAsync());
				// Starts cleanup only after both saves finish; because the called method returns
				// void, this method does not wait for the cleanup.
				DeleteUnusedImageFilesAsync();
			}
		}

		public async Task DeleteTimestampPatternAsync(ITimestampPattern timestampPattern)
		{
			if (timestampPattern != null)
			{
				TimestampPatterns.Remove(timestampPattern);
				await Task.WhenAll(
									_modelAdapter.ViewsDisplayTimestampPatternsAsync(),
									SaveTimestampPatternsAsync());
			}
		}

		public async Task DeleteGuidPatternAsync(IGuidPattern guidPattern)
		{
			// The last GUID pattern is never removed: with one pattern left, the call does
			// nothing.
			if (guidPattern != null &&
				GuidPatterns.Count > 1)
			{
				GuidPatterns.Remove(guidPattern);
				await Task.WhenAll(
									_modelAdapter.ViewsDisplayGuidPatternsAsync(),
									SaveGuidPatternsAsync());
			}
		}

		/// <summary>
		/// Deletes the given history clips together with their associated data.
		/// </summary>
		/// <returns>The task.</returns>
		public async Task DeleteHistoryClipsAsync(ICollection<IClip> clips)
		{
			if (clips != null &&
			    clips.Count > 0)
			{
				foreach (var clip in clips)
				{
					if (clip != null)
					{
						// Each clip's associated data is deleted and awaited before it leaves
						// history, so clips are handled one at a time.
						await clip.DeleteAssociatedDataAsync();
						History.Remove(clip);
					}
				}
				// Views are redisplayed and history is saved once, after all clips are removed.
				await Task.WhenAll(
            _modelAdapter.ViewsDisplayHistoryAsync(),
            SaveHistoryAsync()
          );
			}
		}

		/// <summary>
		/// Deletes the given time stamp patterns and refreshes the views.
		/// </summary>
		/// <returns>The task.</returns>
		public async Task DeleteTimestampPatternsAsync(ICollection<ITimestampPattern> timestampPatterns)
		{
			if (timestampPatterns != null &&
			    timestampPatterns.Count > 0)
			{
				// Only the counts are compared: passing 3 patterns while 3 are stored clears the
				// whole collection without matching each item.
				if (timestampPatterns.Count == TimestampPatterns.Count)
				{
					TimestampPatterns.Clear();
				}
				else
				{
					foreach (var pattern in timestampPatterns)
						TimestampPatterns.Remove(pattern);
				}
				await Task.WhenAll(
					_modelAdapter.ViewsDisplayTimestampPatternsAsync(),
					SaveTimestampPatternsAsync()
				);
			}
		}

		public async Task RefreshAsync(List<DorsaTiaPage> whatPages)
		{
			var tasks = new List<Task>();

			// always display the current clip
			tasks.Add(_modelAdapter.ViewsDisplayCurrentClipAsync());

			// Each listed page adds one redisplay task; an empty list refreshes only the current
			// clip.
			if (whatPages.Contains(DorsaTiaPage.History))
				tasks.Add(_modelAdapter.ViewsDisplayHistoryAsync());

			if (whatPages.Contains(DorsaTiaPage.Favorites))
				tasks.Add(_modelAdapter.ViewsDisplayFavoritesAsync());

			if (whatPages.Contains(DorsaTiaPage.Timestamps))
				tasks.Add(_modelAdapter.ViewsDisplayTimestampPatternsAsync());

			if (whatPages.Contains(DorsaTiaPage.Guids))
				tasks.Add(_modelAdapter.ViewsDisplayGuidPatternsAsync());

			await Task.WhenAll(tasks);
		}

		/// <summary>
		/// Reads the clipboard and raises the content changed notification when a new clip was found.
		/// </summary>
		/// <returns>The task.</returns>
		/// <param name="temporarilyAllowAutoMonitoring">If set to <c>true</c> auto monitoring is allowed for this read.</param>
		public async Task ReadFromClipboardAndFireAsync(bool temporarilyAllowAutoMonitoring)
		{
			_clipboardObserver.TemporaryAllowAutoMonitoring = temporarilyAllowAutoMonitoring;
			var clip = await _clipboardObserver.ReadClipFromClipboardAsync(false);
			// The flag is reset to false after the read, whatever value was passed in.
			_clipboardObserver.TemporaryAllowAutoMonitoring = false;

			// The change handler runs only for a clip that differs from the current one.
			if (clip != null &&
			    !IsCurrentClip(clip))
			  await OnAutoMonitorClipboardChanged(new ClipboardContentChangedEventArgs(clip));
		}

		/// <summary>
		/// Edits the current clip and writes the result to the Windows clipboard.
		/// </summary>
		/// <returns>The task.</returns>
		/// <param name="clip">Clip.</param>
		public async Task EditCurrentClipAsync(IClip clip)
		{
			// History is edited first, then the clip is written to the clipboard, then only the
			// current clip view is redisplayed.
			await EditHistoryClipAsync(clip);
			await _clipboardObserver.WriteClipToClipboardAsync(clip, false);
			await DisplayCurrentClipAsync(false);
		}

		public async void DeleteUnusedImageFilesAsync()
		{
			await imageManager.DeleteUnusedImageFilesAsync(usedImageGuids);
		}

		async Task DisplayCurrentClipAsync(bool includeHistory)
		{
			// When true, the history view is redisplayed alongside the current clip view.
			if (includeHistory)
				await Task.WhenAll(
								_modelAdapter.ViewsDisplayCurrentClipAsync(),
								_modelAdapter.ViewsDisplayHistoryAsync());
			else
				await _modelAdapter.ViewsDisplayCurrentClipAsync();
		}
	}

}
