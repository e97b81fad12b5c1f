namespace DorsaTia.Logic.MVC
{
    /// <summary>
    /// Category and names of the model's analytics events.
    /// </summary>
    internal static class Events
    {
        public const string Category = "Model";
        public const string FavoriteAdd = "Favorite added";
        public const string TimestampAdd = "Timestamp pattern added";
        public const string GuidAdd = "GUID pattern added";
    }
}
