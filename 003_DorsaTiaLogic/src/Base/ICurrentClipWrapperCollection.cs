/*
 * An enumerable built around a single settable current clip.
 */
using System.Collections.Generic;

namespace DorsaTia.Logic.Base
{
    public interface ICurrentClipWrapperCollection<T> : IEnumerable<T>
    {
        T CurrentClip { get; set; }
    }
}
