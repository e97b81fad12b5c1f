/*
 * Maps a clip to a SQLite row: the filling constructor copies format, creation time and the
 * favourite and pinned flags from an IClip, and adds the folder and source app the caller passes.
 */
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Types;
using SQLite;

namespace DorsaTia.Core.Data
{
    /// <summary>
    /// A clip as a row of the local database. Image clips keep only the guid of their image file.
    /// </summary>
    public class ClipEntry
    {
        /// <summary>
        /// Parameterless constructor that SQLite uses to build rows when reading.
        /// </summary>
        public ClipEntry()
        {
        }

        public ClipEntry(IClip clip, string folder, string sourceApp)
        {
            // Content that is an ImageDorsaTia sets ImageGuid and leaves Text null.
            var image = clip.Content as ImageDorsaTia;
            DataFormat = clip.DataFormat;
            // Any other content is stored through ToString; null content gives a null Text.
            Text = image == null ? clip.Content?.ToString() : null;
            ImageGuid = image?.Guid;
            CreatedUtc = clip.CreatedUtc;
            IsFavorite = clip.IsFavorite;
            Pinned = clip.Pinned;
            Folder = folder;
            SourceApp = sourceApp;
        }

        /// <summary>
        /// Left at zero on new entries; SQLite assigns it on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string DataFormat { get; set; }
        public string Text { get; set; }
        public string ImageGuid { get; set; }
        public string CreatedUtc { get; set; }
        public bool IsFavorite { get; set; }
        public bool Pinned { get; set; }
        public string Folder { get; set; }
        public string SourceApp { get; set; }
    }
}
