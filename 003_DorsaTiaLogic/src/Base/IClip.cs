/*
 * Describes a clipboard entry as the model handles it: its content and format, creation time,
 * description, and favorite and pin state. It also declares the checks against the favorites,
 * type, time and text filters that decide whether the clip is shown. Cloning comes from
 * IDorsaTiaCloneable.
 */
using System.Threading.Tasks;
using DorsaTia.Logic.ControlsBase;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
    public interface IClip : IDorsaTiaCloneable
    {
        object Content { get; set; }

        string DataFormat { get; }

        string CreatedUtc { get; set; }

        StringDorsaTia Description { get; set; }

        bool IsFavorite { get; set; }

        bool FavoriteStarShown { get; set; }

        bool Pinned { get; set; }

        bool PreventScrollToTop { get; set; }

        bool IsMetaClip { get; }

        Task DeleteAssociatedDataAsync();

        bool IsEqualTo(IClip other);

        bool CorrespondsToFavoritesFilter(bool favoritesFilter);

        bool CorrespondsToTypeFilter(ClipType clipType);

        bool CorrespondsToTimeFilter(FilterTimeBase.TimeFilterValues timeFilter);

        bool CorrespondsToTextFilter(string textFilter);
    }
}
