/*
 * LocalDatabase implements it: mount, unmount, load every row of a type, save one entry.
 */
using System.Collections.Generic;

namespace DorsaTia.Core.Services
{
    public interface ILocalDatabase
    {
        void Mount();
        void Unmount();
        List<T> Load<T>() where T : new();
        void Save(object entry);
    }
}
