using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.Logic.MVC
{
    /// <summary>
    /// Defaults, limits and file locations of the model. Limits and file names are those of
    /// DorsaTia.Product.ProductInfo.
    /// </summary>
    internal static class Constants
    {
        public const bool DefaultStayOnTop = false;
        public const bool DefaultWindowMode = true;
        public const bool DefaultShortcutsHelpExpanded = true;
        public const bool DefaultAutoClipboardMonitoring = true;
        public const bool DefaultHistoryRecording = true;

        /// <summary>
        /// ProductInfo.IsLimited: the item limits apply.
        /// </summary>
        public static readonly bool IsLimited = true;
        public const string Limitation = "Limited edition";

        public const string DATA_FOLDER_NAME = "Data";
        public const string HISTORY_FILE_NAME = FileName.DorsaTia;
        public const string TIMESTAMP_FILE_NAME = FileName.DorsaTiaTimestampPatterns;
        public const string METADATA_FILE_NAME = FileName.DorsaTiaMetaData;

        /// <summary>
        /// A new pattern each time: the empty GUID pattern gives any GUID.
        /// </summary>
        public static IGuidPattern EmptyIGuidPattern
        {
            get { return new GuidPattern(GuidProvider.PatternCustom, string.Empty); }
        }

        public static ITimestampPattern EmptyITimestampPattern
        {
            get { return new TimestampPattern(string.Empty, string.Empty); }
        }

        public static class Clips
        {
            /// <summary>
            /// Clipboard format of the built-in help clips.
            /// </summary>
            public const string MetaClipName = ClipBoardUtils.DataFormatUnicode;
        }

        public static class Filenames
        {
            public const string Favorites = FileName.DorsaTiaFavourites;
            public const string GuidPatterns = FileName.DorsaTiaGuidPatterns;
        }

        public static class Serialization
        {
            public const string Favorites = DATA_FOLDER_NAME;
            public const string GuidPatterns = DATA_FOLDER_NAME;
        }

        public static class Guids
        {
            public const string StandardPattern = GuidPattern.NormalGuidPattern;
            public const string NumbersPattern = "00";
        }
    }
}
