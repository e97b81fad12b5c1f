using System.Threading.Tasks;
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.Guids
{
    public interface IGuidPattern : IPattern
    {
        bool IsDefaultPattern { get; }

        int NumericHotkey { get; set; }

        /// <summary>
        /// Makes a new GUID matching the pattern; false when none was made.
        /// </summary>
        Task<bool> GenerateGuidAsync();

        /// <summary>
        /// A clip holding the GUID made last.
        /// </summary>
        CreateClipResult CreateClip();
    }
}
