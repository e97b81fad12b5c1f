using System.Runtime.Serialization;
using DorsaTia.Logic.Base;
using DorsaTia.AppBase;

namespace DorsaTia.Logic.Timestamps 
{
    [DataContract(Namespace = "http://schemas.example/2012/11", Name = "TimestampPattern")]
    public class TimestampPattern : IPattern, ITimestampPattern
    {
        /// <summary>
        /// Cached so that the example stays fixed at the time of first read instead of moving with
        /// the clock.
        /// </summary>
        private string example;

        public TimestampPattern(string pattern, string friendlyName)
        {
            Pattern = pattern;
            FriendlyName = friendlyName;
        }

        [DataMember]
        public string Pattern 
        { 
            get; 
            set; 
        }

        public string Example 
        {
            get
            {
                // A pattern that formats to an empty string is built again on each read.
                if (string.IsNullOrEmpty(example))
                {
                    // Throws if Pattern is null or empty.
                    example = Timestamper.CreateTimeStamp(Pattern);
                }

                return example;
            }
        }

        [DataMember]
        public string FriendlyName
        {
            get;
            set;
        }

        /// <summary>
        /// Not a DataMember, so it isn't serialized and comes back as 0 after deserialization.
        /// </summary>
        public int QueueOrder { get; set; }
        
        public string ClipTypeIconWhite 
        {
            get 
            {
                return "\uE084";
            }
        }
        
        public string ClipTypeIconBlack 
        {
            get 
            {
                return "\uE042";
            }
        }
    }
}
