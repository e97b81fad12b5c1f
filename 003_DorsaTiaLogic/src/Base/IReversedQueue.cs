using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// Enumerates the newest item first. IndexOf counts in that order; the indexer, Insert
    /// and RemoveAt count from the oldest item.
    /// </summary>
    public interface IReversedQueue<T> : IList<T> where T : class, IClip
    {
        void Enqueue(T item);

        T GetClone(object item);

        bool IsPrioritized(T item);

        void TogglePrioritized(T item);

        Task<CollectionResult> RemoveAsync(T item);

        Task<CollectionResult> EnqueueAsync(T item);

        Task<CollectionResult> ForEachObjectWithIndex(Action<T, int> action);
    }
}
