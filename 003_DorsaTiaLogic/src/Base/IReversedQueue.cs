using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// Enumerates the newest item first. IndexOf counts in that order; the indexer, Insert,
    /// RemoveAt and QueueIndexOf count from the oldest item.
    /// </summary>
    public interface IReversedQueue<T> : IList<T> where T : class, IClip
    {
        void Enqueue(T item);

        T GetClone(object item);

        int QueueIndexOf(T item);

        bool IsPrioritized(T item);

        void TogglePrioritized(T item);

        Task<bool> ClearDequeueAsync(Action<ClipImage> onImageDequeued);

        Task<CollectionResult> AnyAsync(Func<T, bool> predicate);

        Task<CollectionResult> AnyAsyncSkipClipOnIndex(ClipImage clip, Func<T, bool> predicate, int queueIndex);

        Task<CollectionResult> RemoveAsync(T item);

        Task<CollectionResult> EnqueueAsync(T item);

        Task<CollectionResult> ForEachObjectWithIndex(Action<T, int> action);
    }
}
