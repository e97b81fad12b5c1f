/*
 * Serializable timestamp format entry that builds clipboard clips holding the current time in its
 * pattern, and keeps a cached sample of that formatting.
 */
using System.Runtime.Serialization;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Timestamps 
{
    /// <summary>
    /// Only Pattern and FriendlyName are data members, so QueueOrder, NumericHotkey and the cached
    /// example are not serialized.
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/2012/11", Name = "TimestampPattern")]
    public class TimestampPattern : IPattern, ITimestampPattern
    {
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
                // Computed on the first read and then kept, so Example shows the time of that read
                // and ignores later changes to Pattern; an empty Pattern makes Timestamper throw
                // here.
                if (string.IsNullOrEmpty(example))
                {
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

        public int QueueOrder { get; set; }

        public int NumericHotkey { get; set; }

        /// <summary>
        /// An empty pattern gives no text, and HasText is false.
        /// </summary>
        public CreateClipResult CreateClip()
        {
            // Checking first avoids the ArgumentException Timestamper raises for an empty format;
            // the clip is still built, around null text.
            var text = string.IsNullOrEmpty(Pattern) ? null : Timestamper.CreateTimeStamp(Pattern);
            var clip = new ClipTimestamp(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(text), null);
            return new CreateClipResult(clip, !string.IsNullOrEmpty(text));
        }
        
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
