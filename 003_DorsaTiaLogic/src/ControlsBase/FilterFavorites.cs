/*
 * A filter button that passes its three-state favorites setting to
 * Clip.CorrespondsToFavoritesFilter as a single true or false flag.
 */
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.ControlsBase
{
    public abstract class FilterFavorites : IconButtonBase
    {
        #region Consts

        public enum FavoriteFilterValues : sbyte
        {
            Favorites,
            NoFavorites,
            NoCriteria
        }

        #endregion Consts

        #region Properties

        public abstract FavoriteFilterValues FilterValue { get; set; }

        #endregion Properties
        
        #region Methods

        public override bool ClipCorrespondsToFilterCriteria(Clip clip)
        {
            // Only Favorites sends true and restricts the result to favorite clips; NoFavorites
            // and NoCriteria send false, which lets every clip through.
            return clip.CorrespondsToFavoritesFilter(FilterValue == FavoriteFilterValues.Favorites);
        }
    
        #endregion Methods
    }
}
