/*
 * Writes version 3 data and licence files with DataContractSerializer into FileManager's folders.
 * It then runs MigrationDesktopService over them, with a settings service on a fresh
 * LocalDatabase. The migration reads history clips, timestamp and GUID patterns and meta data, and
 * copies the counters into the settings. It also turns the old licence into the current licensing
 * file, which LicensingSettings then loads. Every file path written, including the licensing file
 * the migration creates, is collected so Dispose can delete it. The data folder itself is deleted
 * only if it did not exist beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using DorsaTia.Core.Services;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;
using DorsaTia.Product;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Windows.Common.Licensing;
using DorsaTia.Windows.Desktop.Services;
using Xunit;

namespace DorsaTia.Tests
{
    /// <summary>
    /// Writes version 3 files where FileManager says version 3 kept them and removes them after.
    /// </summary>
    [Collection("DesktopMetaFolder")]
    public class CoreMigrationTests : IDisposable
    {
        private readonly FileManager fileManager = new FileManager();
        /// <summary>
        /// Read before any test writes, so Dispose can tell whether the data folder was created by
        /// the test.
        /// </summary>
        private readonly bool dataFolderFound = new FileManager().DoesDesktopDataFolderExist;
        private readonly EncryptionDesktopService encryption = new EncryptionDesktopService();
        private readonly string databaseFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly List<string> files = new List<string>();
        private LocalDatabase database;

        public void Dispose()
        {
            // Null-conditional because the database is only created inside the test; a failure
            // before that leaves it null.
            this.database?.Unmount();
            Directory.Delete(this.databaseFolder, true);
            this.files.ForEach(File.Delete);
            // Directory.Delete without recursion succeeds only on an empty folder, which holds if
            // nothing but the test's files went into it.
            if (!this.dataFolderFound)
                Directory.Delete(this.fileManager.DesktopDataFolder);
        }

        /// <summary>
        /// Writes the data as a DataContract document with the given name as its root element and
        /// an empty namespace.
        /// </summary>
        private void WriteDataFile<T>(string fileName, string name, T data)
        {
            Directory.CreateDirectory(this.fileManager.DesktopDataFolder);
            var path = Path.Combine(this.fileManager.DesktopDataFolder, fileName);
            this.files.Add(path);
            using (var stream = File.Create(path))
                new DataContractSerializer(typeof(T), name, string.Empty).WriteObject(stream, data);
        }

        /// <summary>
        /// The licence dictionary is serialized to XML text and protected with the default key
        /// before it lands in license.dc, so the migration has to unprotect it and then deserialize
        /// it.
        /// </summary>
        private void WriteVersion3Licence(Dictionary<string, string> properties)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
                new DataContractSerializer(typeof(Dictionary<string, string>)).WriteObject(writer, properties);
            Directory.CreateDirectory(this.fileManager.DesktopMetaFolder);
            var path = Path.Combine(this.fileManager.DesktopMetaFolder, "license.dc");
            this.files.Add(path);
            // The current licensing file is registered for cleanup in advance, since
            // MigrateLicensingSettings writes it.
            this.files.Add(Path.Combine(this.fileManager.DesktopMetaFolder, ProductInfo.LicensingFileName));
            File.WriteAllText(path, this.encryption.Protect(text.ToString()));
        }

        [Fact]
        public async Task Version3ClipsPatternsMetaDataAndLicenceAreMigrated()
        {
            var history = new ReversedQueue<Clip>();
            history.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("first"), null));
            // A clip of 10001 characters also goes into the history; the single clip read back
            // below shows that the migration leaves it out.
            history.Add(new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(new string('x', 10001)), null));
            this.WriteDataFile("history.dc.txt", "history", history);
            this.WriteDataFile("timestampPatterns.dc.txt", "timestampPatterns", new SortableCollection<TimestampPattern> { new TimestampPattern("yyyy-MM-dd", "date") });
            this.WriteDataFile("meta.dc", "meta", new MetaData { ClipUsageCount = 5, SecondsSavedCount = 15 });
            this.WriteVersion3Licence(new Dictionary<string, string>
            {
                { "email", "user@mail.example" }, { "key", "ABCDE-12345-FGHIJ-67890-KLMNO-PQRST-UVWXY-Z1234" },
                { "signature", "signed" }, { "expiration", "2030-01-01T00:00:00.0000000Z" }
            });
            this.database = new LocalDatabase(new SafeFileStore(this.databaseFolder));
            this.database.Mount();
            var settings = new SettingsService(this.database);
            var migration = new MigrationDesktopService(settings, null, this.encryption, null);

            var clips = await migration.GetVersion3HistoryClipsAsync();
            var patterns = await migration.GetVersion3TimestampPatternsAsync();
            // Nothing is returned to check; the effect shows in the ClipsUsed and SecondsSaved
            // settings below.
            await migration.GetVersion3MetaDataAsync();
            migration.MigrateLicensingSettings();
            // A separate LicensingSettings over the same FileManager reads the file the migration
            // wrote.
            var licence = new LicensingSettings(this.fileManager, this.encryption, null);
            licence.Load();

            Assert.True(migration.Version3DataFound);
            Assert.True(migration.Version3LicenseFound);
            Assert.Equal("first", Assert.Single(clips).Text);
            Assert.Equal("date", Assert.Single(patterns).FriendlyName);
            // No GUID pattern file was written, so an empty result is expected and no error.
            Assert.Empty(await migration.GetVersion3GuidPatternsAsync());
            Assert.Equal(5, settings.ClipsUsed);
            Assert.Equal(15, settings.SecondsSaved);
            Assert.Equal("ABCDE-12345-FGHIJ-67890-KLMNO-PQRST-UVWXY-Z1234", licence.LicenseKey);
            Assert.Equal("user@mail.example", licence.Email);
            Assert.Equal("signed", licence.Signature);
            // A migrated key starts with no recorded reactivations.
            Assert.Equal(0, licence.GetReactivationsCount(licence.LicenseKey));
        }
    }
}
