using System;
using System.Collections.Generic;
using DorsaTia.Core.Data;
using DorsaTia.Core.Exceptions;
using MvvmCross.Plugins.File;
using SQLite;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// The main SQLite database, in the file store under the name AppSetup moves the legacy file to:
    /// the clips, the patterns and the settings.
    /// </summary>
    public class LocalDatabase : ILocalDatabase
    {
        private readonly IMvxFileStore fileStore;
        private SQLiteConnection connection;

        public LocalDatabase(IMvxFileStore fileStore)
        {
            this.fileStore = fileStore;
        }

        public void Mount()
        {
            if (connection != null) return;

            var path = fileStore.NativePath(StringTable.vt(-1662748754));
            try
            {
                connection = new SQLiteConnection(path);
            }
            catch (Exception ex)
            {
                throw new DatabaseCreationException("The database cannot be created: " + path, ex);
            }

            try
            {
                connection.CreateTable<ClipEntry>();
                connection.CreateTable<TimestampPatternEntry>();
                connection.CreateTable<GuidPatternEntry>();
                connection.CreateTable<SettingsEntry>();
            }
            catch (SQLiteException ex)
            {
                Unmount();
                throw new DatabaseException("The database cannot be used: " + path, ex);
            }
        }

        public void Unmount()
        {
            connection?.Dispose();
            connection = null;
        }

        public List<T> Load<T>() where T : new()
        {
            return connection.Table<T>().ToList();
        }

        /// <summary>
        /// Updates the entry's row by its primary key, or adds the row if there is none.
        /// </summary>
        public void Save(object entry)
        {
            if (connection.Update(entry) == 0) connection.Insert(entry);
        }
    }
}
