/*
 * Entry for the option to create a new timestamp pattern; it exposes a localized friendly name
 * from the resources and returns the same glyph string for both the white and black icons.
 */
using DorsaTia.AppBase;

namespace DorsaTia.Logic.Timestamps 
{
    public class NewTimestampPattern 
    {
        public NewTimestampPattern( ) 
        {
        }

        public string FriendlyName
        {
            get
            {
                return Resources.TimestampsNewTimestampPattern;
            }
        }

        public string ClipTypeIconWhite 
        {
            get 
            {
                return "\uE091";
            }
        }

        public string ClipTypeIconBlack 
        {
            get 
            {
                return "\uE091";
            }
        }
    }
}
