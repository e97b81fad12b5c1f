using System.Collections;
using System.Collections.Generic;

namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// A list view source holding the current clip as its only item, or nothing while it is null.
    /// </summary>
    public class CurrentClipWrapperCollection<T> : ICurrentClipWrapperCollection<T> where T : class
    {
        public T CurrentClip { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            var currentClip = CurrentClip;
            if (currentClip != null)
                yield return currentClip;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
