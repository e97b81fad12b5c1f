/*
 * Constant English texts for the logic layer; MsgFavoriteLimit is a format string whose {0} takes
 * the favorites limit.
 */
namespace DorsaTia.AppBase
{
    /// <summary>
    /// User-facing texts of the logic layer.
    /// </summary>
    public static class Resources
    {
        public const string TimestampsNewTimestampPattern = "New timestamp pattern";
        public const string TimestampsFormatEmpty = "The timestamp format is empty.";
        public const string MsgFavoriteLimit = "You can keep at most {0} favorites.";
        public const string PatternHelpStandard = "Standard GUID";
        public const string PatternHelpNumbers = "GUID starting with chosen digits";
    }
}
