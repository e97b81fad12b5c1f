/*
 * Stores a GUID pattern as a SQLite row: pattern text and friendly name from a GuidPattern, plus a
 * nullable LookForward chosen by the caller.
 */
using DorsaTia.Logic.Guids;
using SQLite;

namespace DorsaTia.Core.Data
{
    public class GuidPatternEntry
    {
        /// <summary>
        /// Empty constructor SQLite uses to build rows when reading.
        /// </summary>
        public GuidPatternEntry()
        {
        }

        public GuidPatternEntry(GuidPattern pattern, int? lookForward)
        {
            Pattern = pattern.Pattern;
            FriendlyName = pattern.FriendlyName;
            LookForward = lookForward;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Pattern { get; set; }
        public string FriendlyName { get; set; }
        public int? LookForward { get; set; }
    }
}
