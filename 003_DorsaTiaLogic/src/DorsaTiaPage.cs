namespace DorsaTia.Logic
{
    /// <summary>
    /// The first four values are the page numbers of the clip window.
    /// </summary>
    public enum DorsaTiaPage
    {
        History = 0,
        Favorites = 1,
        Timestamps = 2,
        Guids = 3,
        TimestampPatterns = Timestamps,
        GuidPatterns = Guids,
        Clips = History,
        Folders = Timestamps,
        Sync = Guids,
        None = -1,
        Unchanged = -2
    }
}
