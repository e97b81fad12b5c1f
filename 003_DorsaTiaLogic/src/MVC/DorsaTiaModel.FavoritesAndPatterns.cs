/*
 * Manages the model's favorites and its timestamp and GUID pattern lists: adding entries under a
 * page limit, toggling a clip's favorite state, and reloading lists from the serializer. Each add
 * method checks the page limit, then either shows a limitation message or appends the entry and
 * reports an app event. It then refreshes the view and saves the list together, so the save runs
 * even when the add was refused. Favorites hold clones of clips, while the toggle changes the
 * flags on the original clip, redraws the current clip or the history, and saves history.
 */
namespace DorsaTia.Logic.MVC
{
	using System;
	using System.Threading.Tasks;

	using Timestamps;
	using Types;
	using Base;
	using Guids;
	using DorsaTia.AppBase;

	public partial class DorsaTiaModel : IDorsaTiaModel
	{
		/// <summary>
		/// Null and meta clips return false without touching any list. The list gets a clone that
		/// is unpinned with its star hidden, so the original clip keeps its own state.
		/// </summary>
		async private Task<bool> AddFavoriteAsync(IClip clip)
		{
			if (clip != null && !clip.IsMetaClip)
			{
				bool isFavoriteAdded = false;

				IClip clone = (IClip)await clip.CloneAsync();
				clone.IsFavorite = true;
				clone.FavoriteStarShown = false;
				clone.Pinned = false;

				// At the limit nothing is added and the method returns false, but the view refresh
				// and save below still run.
				if (IsLimitationReached(DorsaTiaPage.Favorites))
				{
					await this._modelAdapter.ViewsDisplayLimitationAsync(string.Format(Resources.MsgFavoriteLimit, 99));
				}
				else
				{
					Favorites.Add(clone);
					this.appEventReporter.ReportAppEvent(Events.Category, Events.FavoriteAdd, null);

					isFavoriteAdded = true;
				}

				await Task.WhenAll(
					this._modelAdapter.ViewsDisplayFavoritesAsync(),
					this.SaveFavoritesAsync()
					);

				return isFavoriteAdded;
			}

			return false;
		}

		async private Task LoadFavoritesAsync()
		{
			// Clearing first makes a reload replace the list rather than append to it.
			this.Favorites.Clear();

			SortableCollection<Clip> items = await this._dorsaTiaSerializer.DeserializeAsync<SortableCollection<Clip>>(Constants.Filenames.Favorites, Constants.Serialization.Favorites);

			// Only a null result seeds the three default meta text clips; an empty saved
			// collection loads as an empty list.
			if (items == null)
			{
				this.Favorites.Add(new ClipText(Constants.Clips.MetaClipName, new StringDorsaTia("https://trac.example/redirect/n/wiki/Main/features/favorites"), null) { IsFavorite = true, FavoriteStarShown = false });
				this.Favorites.Add(new ClipText(Constants.Clips.MetaClipName, new StringDorsaTia("https://trac.example/redirect/n/wiki/Main/terms/cliptext"), null) { IsFavorite = true, FavoriteStarShown = false });
				this.Favorites.Add(new ClipText(Constants.Clips.MetaClipName, new StringDorsaTia("https://trac.example/redirect/n/wiki/Main/terms/clipimage2"), null) { IsFavorite = true, FavoriteStarShown = false });
			}
			else
			{
				foreach (Clip item in items)
				{
					// An IndexOutOfRangeException from an item is swallowed and loading moves on
					// to the next item.
					try
					{
						this.Favorites.Add(item);

						if (item is ClipImage)
						{
							// Image favorites also record their image Guid in favoriteImageGuids.
							// The cast assumes every ClipImage holds ImageDorsaTia content.
							this.favoriteImageGuids.Add(((ImageDorsaTia)item.Content).Guid);
						}
					}
					catch (IndexOutOfRangeException)
					{
					}
				}
			}
		}

		async public Task ToggleFavoriteClipAsync(IClip clip)
		{
			// The clip must not be null, since its flag is read before anything else.
			bool makeFavorite = !clip.IsFavorite;

			if (makeFavorite)
			{
				// The favorite flag takes the result of AddFavoriteAsync, so a refused mark
				// leaves the clip unstarred.
				clip.IsFavorite = await this.AddFavoriteAsync(clip);
			}
			else
			{
				await this.RemoveFavorite(clip);
				this.ClearFavoriteReferences(clip);
				clip.IsFavorite = false;
			}

			// The star follows the final flag, so a refused add leaves the star hidden.
			clip.FavoriteStarShown = clip.IsFavorite;

			if (this.IsCurrentClip(clip))
			{
				await this._modelAdapter.ViewsDisplayCurrentClipAsync();
			}
			else
			{
				await this._modelAdapter.ViewsDisplayHistoryAsync();
			}

			// History is saved in both branches because the original clip's flags changed.
			await this.SaveHistoryAsync();
		}

		async private Task PastePatternTimestampAsync(ITimestampPattern pattern)
		{
			// The timestamp text is built from the pattern at call time, then pasted as a meta
			// timestamp clip with Timestamps as the source.
			string timestamp = Timestamper.CreateTimeStamp(pattern.Pattern);
			IClip clip = new ClipTimestamp(Constants.Clips.MetaClipName, new StringDorsaTia(timestamp), null);

			await this.PasteClipAsync(clip, CurrentClipboardSource.Timestamps);
		}

		async public Task AddTimestampPatternAsync(ITimestampPattern pattern)
		{
			// A null pattern is ignored entirely, with no refresh and no save.
			if (pattern != null)
			{
				if (IsLimitationReached(DorsaTiaPage.Timestamps))
				{
					await this._modelAdapter.ViewsDisplayLimitationAsync(this.timestampLimitMessage);
				}
				else
				{
					this.TimestampPatterns.Add(pattern);
					this.appEventReporter.ReportAppEvent(Events.Category, Events.TimestampAdd, null);
				}

				await Task.WhenAll(
					this._modelAdapter.ViewsDisplayTimestampPatternsAsync(),
					this.SaveTimestampPatternsAsync()
					);
			}
		}

		async public Task AddGuidPatternAsync(IGuidPattern pattern)
		{
			if (pattern != null)
			{
				if (IsLimitationReached(DorsaTiaPage.Guids))
				{
					await this._modelAdapter.ViewsDisplayLimitationAsync(this.guidLimitMessage);
				}
				else
				{
					this.GuidPatterns.Add(pattern);
					this.appEventReporter.ReportAppEvent(Events.Category, Events.GuidAdd, null);
				}

				await Task.WhenAll(
					this._modelAdapter.ViewsDisplayGuidPatternsAsync(),
					this.SaveGuidPatternsAsync()
					);
			}
		}

		async private Task LoadGuidPatternsAsync()
		{
			this.GuidPatterns.Clear();
			// The standard pattern always comes first; saved copies of it are skipped below, so it
			// appears only once.
			this.GuidPatterns.Add(new GuidPattern(Constants.Guids.StandardPattern, Resources.PatternHelpStandard));

			SortableCollection<GuidPattern> items = await this._dorsaTiaSerializer.DeserializeAsync<SortableCollection<GuidPattern>>(Constants.Filenames.GuidPatterns, Constants.Serialization.GuidPatterns);

			// Null or empty saved data adds the numbers pattern as the only entry after the
			// standard one.
			if (items == null || items.Count == 0)
			{
				this.GuidPatterns.Add(new GuidPattern(Constants.Guids.NumbersPattern, Resources.PatternHelpNumbers));
			}
			else
			{
				foreach (GuidPattern item in items)
				{
					try
					{
						if (item.Pattern == Constants.Guids.StandardPattern)
						{
							continue;
						}

						this.GuidPatterns.Add(item);
					}
					catch (IndexOutOfRangeException)
					{
					}
				}
			}
		}
	}
}
