/*
 * Tests desktop settings persistence by pointing a DorsaTiaSettingsDesktop at a
 * DorsaTiaSettingsStore over a unique temp XML file. Values are read back through a second store
 * over the same file. Each test has its own file path, which is deleted in Dispose; File.Delete
 * does not throw if the file was never written. The tests cover first-start defaults, saving,
 * change events and the generated client id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorsaTia.AppBase;
using DorsaTia.Win.Common;
using Xunit;

namespace DorsaTia.Tests
{
    public class WinCommonSettingsTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose()
        {
            File.Delete(this.file);
        }

        private DorsaTiaSettingsDesktop NewDesktopSettings()
        {
            var settings = new DorsaTiaSettingsDesktop();
            // The store is set before the settings are returned, so no test touches the settings
            // without one.
            settings.SetBuiltInSettings(new DorsaTiaSettingsStore(this.file));
            return settings;
        }

        [Fact]
        public void SavedSettingsAreReadBackFromTheFile()
        {
            var settings = this.NewDesktopSettings();
            settings.HistoryRecording = true;
            settings.Width = 412.5;
            settings.DimensionMode = "2D";

            // A separate store over the same file shows the values reached the disk rather than
            // staying in memory.
            var reloaded = new DorsaTiaSettingsStore(this.file);

            Assert.True(reloaded.HistoryRecording);
            Assert.False(reloaded.StayOnTop);
            Assert.Equal(412.5, reloaded.Width);
            Assert.Equal("2D", reloaded.DimensionMode);
        }

        [Fact]
        public void FirstStartRecordsHistoryAndMonitorsTheClipboard_AChangeIsKept()
        {
            var settings = this.NewDesktopSettings();

            Assert.True(settings.HistoryRecording && settings.ClipboardAutoMonitoring && settings.WindowMode && settings.ShortcutsHelpExpanded);
            Assert.False(settings.StayOnTop);

            settings.HistoryRecording = false;
            // Changing a first-start default is written to the file at once.
            Assert.False(new DorsaTiaSettingsStore(this.file).HistoryRecording);
        }

        [Fact]
        public void BoolChangeIsSavedAndRaisedWithTheNewValue_SameValueDoesNothing()
        {
            var settings = this.NewDesktopSettings();
            var raised = new List<bool>();
            settings.EnableDoubleCtrlChanged += (s, e) => raised.Add(e.Value);

            settings.EnableDoubleCtrl = true;
            Assert.Equal(new[] { true }, raised);
            Assert.True(new DorsaTiaSettingsStore(this.file).EnableDoubleCtrl);

            // With the file gone, setting the same value again must raise no event and write
            // nothing, so the file stays absent.
            File.Delete(this.file);
            settings.EnableDoubleCtrl = true;
            Assert.Single(raised);
            Assert.False(File.Exists(this.file));
        }

        [Fact]
        public void MissingAnonymousClientIdIsCreatedOnceAndSaved()
        {
            var settings = this.NewDesktopSettings();

            // The first read creates the id; a second read returning the same id and a fresh store
            // reading it too show it is made once and saved.
            var id = settings.AnonymousClientId;

            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, settings.AnonymousClientId);
            Assert.Equal(id, new DorsaTiaSettingsStore(this.file).AnonymousClientId);
        }
    }
}
