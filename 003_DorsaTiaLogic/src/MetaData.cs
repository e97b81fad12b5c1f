using System;
using System.Runtime.Serialization;

namespace DorsaTia.Logic
{
    /// <summary>
    /// Usage counters kept across sessions.
    /// </summary>
    [DataContract(Namespace = "http://DorsaTia/2012/11", Name = "MetaData")]
    public class MetaData
    {
        /// <summary>
        /// Seconds counted as saved by one paste or copy done through the program.
        /// </summary>
        public const int SecondsSavedPerOperation = 3;

        [DataMember]
        public int ClipUsageCount { get; set; }

        [DataMember]
        public int SecondsSavedCount { get; set; }

        [DataMember]
        public int LastHighlightReminderInterval { get; set; }

        [DataMember]
        public int LastDialogReminderInterval { get; set; }

        /// <summary>
        /// The saved time as hours, minutes and seconds, e.g. "01:02:03".
        /// </summary>
        public string TimeSaved
        {
            get { return TimeSpan.FromSeconds(SecondsSavedCount).ToString(); }
        }

        public void IncreaseCountersForTimeSavingOperation()
        {
            ClipUsageCount++;
            SecondsSavedCount += SecondsSavedPerOperation;
        }
    }
}
