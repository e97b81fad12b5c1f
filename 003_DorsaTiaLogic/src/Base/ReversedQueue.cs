using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// Items are kept newest first. Add appends at the oldest end, so a serialized queue is read
    /// back in the same order; Enqueue puts an item at the newest end. Pinned clips are the
    /// prioritized ones.
    /// </summary>
    public class ReversedQueue<T> : IReversedQueue<T> where T : class, IClip
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int queueIndex]
        {
            get { return items[items.Count - 1 - queueIndex]; }
            set { items[items.Count - 1 - queueIndex] = value; }
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        public void Enqueue(T item)
        {
            items.Insert(0, item);
        }

        public void Insert(int queueIndex, T item)
        {
            items.Insert(items.Count - queueIndex, item);
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        public void RemoveAt(int queueIndex)
        {
            items.RemoveAt(items.Count - 1 - queueIndex);
        }

        public void Clear()
        {
            items.Clear();
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public T GetClone(object item)
        {
            return items.FirstOrDefault(stored => Equals(stored, item));
        }

        public bool IsPrioritized(T item)
        {
            var stored = GetClone(item);
            return stored != null && stored.Pinned;
        }

        public void TogglePrioritized(T item)
        {
            var stored = GetClone(item);
            item.Pinned = !item.Pinned;
            if (stored != null && !ReferenceEquals(stored, item))
                stored.Pinned = item.Pinned;
        }

        public Task<CollectionResult> RemoveAsync(T item)
        {
            return Task.FromResult(new CollectionResult(Remove(item)));
        }

        public Task<CollectionResult> EnqueueAsync(T item)
        {
            Enqueue(item);
            return Task.FromResult(new CollectionResult(true));
        }

        /// <summary>
        /// Runs the action for every item with its queue index, newest first, over a snapshot, so
        /// the action may change the queue.
        /// </summary>
        public Task<CollectionResult> ForEachObjectWithIndex(Action<T, int> action)
        {
            var snapshot = items.ToList();
            for (int i = 0; i < snapshot.Count; i++)
                action(snapshot[i], snapshot.Count - 1 - i);
            return Task.FromResult(new CollectionResult(snapshot.Count > 0));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
