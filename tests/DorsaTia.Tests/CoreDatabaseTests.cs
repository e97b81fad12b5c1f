/*
 * Mounts LocalDatabase instances on SafeFileStore folders under a fresh temporary directory. The
 * tests check that settings and clip entries survive saving, unmounting and mounting again.
 * MountDatabase records every database it mounts, so Dispose can unmount them all before the
 * folder is deleted. Tests reach the databases in mount order through that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorsaTia.Core;
using DorsaTia.Core.Data;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Types;
using Xunit;

namespace DorsaTia.Tests
{
    public class CoreDatabaseTests : IDisposable
    {
        /// <summary>
        /// The directory is created when the field is initialized, so it exists before any database
        /// is mounted in it.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly List<LocalDatabase> databases = new List<LocalDatabase>();

        public void Dispose()
        {
            this.databases.ForEach(d => d.Unmount());
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Each call mounts a new database over the same folder, so a later call reads what an
        /// earlier one saved.
        /// </summary>
        private LocalDatabase MountDatabase()
        {
            var database = new LocalDatabase(new SafeFileStore(this.folder));
            database.Mount();
            this.databases.Add(database);
            return database;
        }

        [Fact]
        public void SettingsAreKeptAcrossANewServiceAndEachChangeIsRaisedOnce()
        {
            var settings = new SettingsService(this.MountDatabase());
            var stayOnTop = new List<bool>();
            var desktopUi = new List<DesktopUi>();
            settings.StayOnTopChanged += (s, e) => stayOnTop.Add(e.Value);
            settings.DesktopUiChanged += (s, e) => desktopUi.Add(e.Value);

            // Each value is set twice; the second assignment is not a change and is expected to
            // raise no event.
            settings.StayOnTop = true;
            settings.StayOnTop = true;
            settings.DesktopUi = DesktopUi.Mini;
            settings.DesktopUi = DesktopUi.Mini;
            settings.DesktopLeft = 12.5;
            settings.CustomGlobalHotkey = "Control+Shift+V";
            // The first database is unmounted before a second one mounts the same folder, so the
            // reloaded service can only see what was stored.
            this.databases[0].Unmount();
            var database = this.MountDatabase();
            var reloaded = new SettingsService(database);

            Assert.Equal(new[] { true }, stayOnTop);
            Assert.Equal(new[] { DesktopUi.Mini }, desktopUi);
            Assert.True(reloaded.StayOnTop);
            Assert.Equal(DesktopUi.Mini, reloaded.DesktopUi);
            Assert.Equal(12.5, reloaded.DesktopLeft);
            Assert.Equal("Control+Shift+V", reloaded.CustomGlobalHotkey);
            // TimeServer is never set above, so this pins the value a service reports for a
            // setting left alone.
            Assert.Equal("127.0.0.1", reloaded.TimeServer);
            // One SettingsEntry after several changes shows the settings are kept as a single
            // record that is updated in place.
            Assert.Single(database.Load<SettingsEntry>());
        }

        [Fact]
        public void ClipEntriesAreSavedAndReadBack_ASavedEntryIsUpdated()
        {
            var database = this.MountDatabase();
            database.Save(new ClipEntry(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("hello"), "notepad"), "folderA", "notepad"));
            database.Save(new ClipEntry(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("world"), "notepad"), null, null));

            // The loaded entry carries the Id from its first save, so saving it again updates that
            // row: the ids stay 1 and 2, and the pin is kept.
            var first = database.Load<ClipEntry>()[0];
            first.Pinned = true;
            database.Save(first);
            var entries = database.Load<ClipEntry>();

            Assert.Equal(new[] { 1, 2 }, entries.ConvertAll(e => e.Id));
            Assert.Equal("hello", entries[0].Text);
            Assert.Equal("folderA", entries[0].Folder);
            Assert.Equal("notepad", entries[0].SourceApp);
            Assert.True(entries[0].Pinned);
            Assert.Equal("world", entries[1].Text);
        }

        [Fact]
        public void MountingInAMissingFolderThrowsDatabaseCreationException()
        {
            var database = new LocalDatabase(new SafeFileStore(Path.Combine(this.folder, "missing")));

            // No database can be created in a folder that does not exist, and Mount reports this
            // as DatabaseCreationException.
            Assert.Throws<DatabaseCreationException>(() => database.Mount());
        }
    }
}
