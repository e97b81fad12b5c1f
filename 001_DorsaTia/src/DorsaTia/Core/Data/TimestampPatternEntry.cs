/*
 * Stores a timestamp pattern as a SQLite row: pattern text and friendly name from a
 * TimestampPattern, plus a nullable LookForward chosen by the caller.
 */
using DorsaTia.Logic.Timestamps;
using SQLite;

namespace DorsaTia.Core.Data
{
    public class TimestampPatternEntry
    {
        /// <summary>
        /// Empty constructor SQLite uses to build rows when reading.
        /// </summary>
        public TimestampPatternEntry()
        {
        }

        public TimestampPatternEntry(TimestampPattern pattern, int? lookForward)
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
