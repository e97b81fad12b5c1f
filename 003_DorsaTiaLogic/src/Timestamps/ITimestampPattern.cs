using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.Timestamps
{
    public interface ITimestampPattern : IPattern
    {
        int NumericHotkey { get; set; }

        /// <summary>
        /// A clip holding the current time formatted with the pattern.
        /// </summary>
        CreateClipResult CreateClip();
    }
}
