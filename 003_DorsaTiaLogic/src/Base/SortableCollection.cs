using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DorsaTia.Logic.Base
{
    public class SortableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Returns the stored item equal to the given one, or the default when there is none.
        /// </summary>
        public T GetClone(object item)
        {
            return this.FirstOrDefault(stored => Equals(stored, item));
        }

        public Task<CollectionResult> IndexOfAsync(T item)
        {
            var index = IndexOf(item);
            return Task.FromResult(new CollectionResult(index >= 0, index));
        }

        /// <summary>
        /// Runs the action for every item, then removes it. ResultBool tells whether any item was
        /// removed.
        /// </summary>
        public async Task<CollectionResult> ForEachRemoveAsync(Func<T, Task> action)
        {
            var removed = false;
            foreach (var item in this.ToList())
            {
                await action(item);
                removed |= Remove(item);
            }
            return new CollectionResult(removed);
        }

        public Task<CollectionResult> ClearAddAsync(List<T> items)
        {
            Clear();
            foreach (var item in items)
                Add(item);
            return Task.FromResult(new CollectionResult(true));
        }
    }
}
