namespace DorsaTia.Logic.MVC
{
    /// <summary>
    /// The files the model saves, as named in ProductInfo.
    /// </summary>
    internal static class FileName
    {
        public const string DorsaTia = "History.Vu";
        public const string DorsaTiaFavourites = "Favorites.Vu";
        public const string DorsaTiaTimestampPatterns = "Timestamps.Vu";
        public const string DorsaTiaGuidPatterns = "Guids.Vu";
        public const string DorsaTiaMetaData = "Meta.Vu";
    }
}
