/*
 * A GUID prefix pattern that can be stored through data contracts and turned into a GUID clip.
 * Only Pattern and FriendlyName are data members, so QueueOrder and NumericHotkey are not
 * serialized. GenerateGuidAsync must finish before CreateClip, which wraps the GUID it stored; if
 * CreateClip is called earlier, it reports failure.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Settings;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Guids
{
    [DataContract(Namespace = "http://DorsaTia/2012/11", Name = "GuidPattern")]
    public class GuidPattern : IPattern, IGuidPattern
    {
        [DataMember]
        public string Pattern { get; set; }
        string example;

        public string Example
        {
            get
            {
                // Generated on first read and then cached. That first read may block while
                // GenerateCustomGuid searches for a match; later reads return the same example.
                if (string.IsNullOrEmpty(@example))
                {
                    var guidGenerator = new GuidGenerator();
                    @example = guidGenerator.GenerateCustomGuid(this);
                }
                return @example;
            }
        }

        [DataMember]
        public string FriendlyName { get; set; }
        public int QueueOrder { get; set; }

        public string ClipTypeIconWhite
        {
            get { return ContactInformationBase.ClipTypeIconGuidWhite; }
        }

        public string ClipTypeIconBlack 
        {
            get { return ContactInformationBase.ClipTypeIconGuidDark; }
        }

        public const string NormalGuidPattern = "guid";

        public GuidPattern(string pattern, string friendlyName)
        {
            Pattern = pattern;
            FriendlyName = friendlyName;
        }

        public int NumericHotkey { get; set; }

        public bool IsDefaultPattern
        {
            // True for the "guid" pattern, for which GenerateCustomGuid skips the prefix search.
            get { return Pattern == NormalGuidPattern; }
        }

        private string guid;

        /// <summary>
        /// The search runs on the thread pool; the GUID is kept for CreateClip.
        /// </summary>
        public async Task<bool> GenerateGuidAsync()
        {
            guid = await Task.Run(() => new GuidGenerator().GenerateCustomGuid(this));
            return !string.IsNullOrEmpty(guid);
        }

        public CreateClipResult CreateClip()
        {
            var clip = new ClipGuid(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(guid), null);
            // The flag is false while no GUID has been generated yet.
            return new CreateClipResult(clip, !string.IsNullOrEmpty(guid));
        }
    }
}
