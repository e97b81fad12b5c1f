/*
 * Reads data left by an older desktop version, converts it into current entry types and settings,
 * and carries its licensing forward. Each Get method deserializes one named file through a
 * DorsaTiaSerializer that shares this service's FileManager, then passes the result to a private
 * converter that returns an empty list when nothing was read. Image clips also need their PNG
 * copied from the old temp folder to the path the image service supplies. Metadata and licensing
 * are migrated by writing into settings objects rather than by returning values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Core.Data;
using DorsaTia.Core.Services;
using DorsaTia.Logic.Timestamps;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Windows.Common.Engine;
using DorsaTia.Windows.Common.Licensing;

namespace DorsaTia.Windows.Desktop.Services
{
    public class MigrationDesktopService :  MigrationServiceBase, IMigrationService
    {
        private readonly ISettingsService settings;
        private readonly IImageService imageService;
        private readonly IEncryptionService encryptionService;
        private readonly IFileService fileService;
        private readonly FileManager fileManager;
        private readonly DorsaTiaSerializer dorsaTiaSerializer;

        public MigrationDesktopService(
            ISettingsService settings,  
            IImageService imageService,
            IEncryptionService encryptionService,
            IFileService fileService)
        {
            this.settings = settings;
            this.imageService = imageService;
            this.encryptionService = encryptionService;
            this.fileService = fileService;
            // The FileManager has to exist before the serializer is built, because the serializer
            // is given it and must read from the same folders that the existence checks and image
            // lookups use.
            fileManager = new FileManager();
            dorsaTiaSerializer = new DorsaTiaSerializer(fileManager);
        }

        public override bool Version3DataFound 
        { 
            get
            {
                // Old data counts as present as soon as the desktop data folder exists, even if no
                // file inside it could be read.
                return fileManager.DoesDesktopDataFolderExist;
            }
        }

        public override bool Version3LicenseFound 
        { 
            get
            {
                // Only the presence of the license file is checked here. Its contents are read
                // later, by MigrateLicensingSettings.
                return File.Exists(Path.Combine(fileManager.DesktopMetaFolder, "license.dc"));
            }
        }

        public override async Task<List<ClipEntry>> GetVersion3HistoryClipsAsync()
        {            
            // History was stored as a ReversedQueue of clips and favorites as a
            // SortableCollection. Both reach the same converter because each can be enumerated as
            // IClip.
            var deserializedClips = await
                    dorsaTiaSerializer.DeserializeAsync<ReversedQueue<Clip>>("history", "history.dc.txt");

            return MigrateVersion3Clips(deserializedClips);
        }

        public override async Task<List<ClipEntry>> GetVersion3FavoriteClipsAsync()
        {
            var deserializedClips = await 
                    dorsaTiaSerializer.DeserializeAsync<SortableCollection<Clip>>("favorites", "favorites.dc.txt");
            
            return MigrateVersion3Clips(deserializedClips);
        }

        public override async Task<List<TimestampPatternEntry>> GetVersion3TimestampPatternsAsync()
        {
            var deserializedPatterns = await 
                dorsaTiaSerializer.DeserializeAsync<SortableCollection<TimestampPattern>>("timestampPatterns", "timestampPatterns.dc.txt");
            return MigrateVersion3TimestampPatterns(deserializedPatterns);
        }

        public override async Task<List<GuidPatternEntry>> GetVersion3GuidPatternsAsync()
        {
            var deserializedPatterns = await 
                dorsaTiaSerializer.DeserializeAsync<SortableCollection<DorsaTia.Logic.Guids.GuidPattern>>("guidPatterns", "guidPatterns.dc.txt");
            return MigrateVersion3GuidPatterns(deserializedPatterns);
        }

        public override async Task GetVersion3MetaDataAsync()
        {
            var deserializedPatterns = await 
                dorsaTiaSerializer.DeserializeAsync<MetaData>("meta", "meta.dc");
            // The result is a MetaData object despite the variable name. A null result leaves the
            // settings untouched.
            MigrateVersion3MetaData(deserializedPatterns);
        }

        private List<ClipEntry> MigrateVersion3Clips(IEnumerable<IClip> version3Clips)
        {
            var clipEntries = new List<ClipEntry>();
            if(version3Clips == null)
                return clipEntries;

            foreach (var clip in version3Clips)
            {
                // A null clip or null content gives null text, so that clip is skipped by the
                // length check below.
                var textContent = clip == null ? null : clip.Content?.ToString();

                //MAKE SURE ClipEntry CAN BE SAVED TO SQLITE
                if (textContent != null && textContent.Length <= 10000) 
                {
                    // Under the limit above, text of 10000 characters is kept and text of 10001
                    // characters is dropped. An image clip whose PNG is missing is skipped
                    // entirely through continue, so no entry is made for it.
                    var imageClip = clip as ClipImage;
                    if(imageClip != null)
                    {
                        var imageGuid = imageClip.Content.Guid;
                        // The old image file name comes from the clip's Guid. For a Guid "abc" the
                        // path becomes DesktopTempFolder\abc.png, because ChangeExtension adds
                        // .png when no extension is present.
                        var filePath = Path.Combine(fileManager.DesktopTempFolder, imageGuid);
                        filePath = Path.ChangeExtension(filePath, ".png");
                        if(!File.Exists(filePath))
                            continue;
                        // Path.Combine with a single-element array returns that one path
                        // unchanged.
                        var newFilePath = Path.Combine(new string[] { imageService.GetImageFilePath(imageGuid, false)});
                        // Overwrite is true, so a repeated migration replaces the earlier copy
                        // instead of throwing because the file already exists.
                        File.Copy(filePath, newFilePath, true);
                    }

                    // Text clips and image clips whose file was copied both become entries in the
                    // same way, and the original order of the source collection is kept.
                    var clipEntry = new ClipEntry(clip, null, null);
                    clipEntries.Add(clipEntry);
                }
            }

            return clipEntries;
        }

        private static List<TimestampPatternEntry> MigrateVersion3TimestampPatterns(IEnumerable<TimestampPattern> version3Patterns)
        {
            var patternEntries = new List<TimestampPatternEntry>();
            if(version3Patterns == null)
                return patternEntries;

            // AddRange enumerates the Select at once, so every pattern is converted before the
            // list is returned. Each gets a null look-forward value.
            patternEntries.AddRange(version3Patterns.Select((s) => 
                             {
                                 var newPattern = new DorsaTia.Logic.Timestamps.TimestampPattern(s.Pattern, s.FriendlyName);
                                 int? lookForwardValue = null;
                                 var patternEntry = new TimestampPatternEntry(newPattern,lookForwardValue);
                                 return patternEntry;
                             }));
            return patternEntries;
        }

        private static List<GuidPatternEntry> MigrateVersion3GuidPatterns(IEnumerable<DorsaTia.Logic.Guids.GuidPattern> version3Patterns)
        {
            var patternEntries = new List<GuidPatternEntry>();
            if(version3Patterns == null)
                return patternEntries;

                                             // Same conversion as for timestamp patterns: null
                                             // look-forward value for every entry.
                                             patternEntries.AddRange(version3Patterns.Select((s) => 
                             {
                                 var newPattern = new DorsaTia.Logic.Guids.GuidPattern(s.Pattern, s.FriendlyName);
                                 int? lookForwardValue = null;
                                 var patternEntry = new GuidPatternEntry(newPattern, lookForwardValue);
                                 return patternEntry;
                             }));
            return patternEntries;
        }

        private void MigrateVersion3MetaData(MetaData version3MetaData)
        {
            if(version3MetaData == null)
               return;
            
            // The four counters and reminder values are copied straight across, replacing whatever
            // the current settings held.
            settings.ClipsUsed = version3MetaData.ClipUsageCount;
            settings.SecondsSaved = version3MetaData.SecondsSavedCount;
            settings.LastHighlightReminder = version3MetaData.LastHighlightReminderInterval;
            settings.LastDialogReminder = version3MetaData.LastDialogReminderInterval;
        }

        public override void MigrateLicensingSettings() 
        {
            // Both the old and the current licensing settings are loaded before anything is
            // compared, so the checks below see what is stored on disk.
            var v3LicensingSettings = new LicensingSettingsV3(fileManager, encryptionService);
            v3LicensingSettings.Load();
            var licensingSettings = new LicensingSettings(fileManager, encryptionService, fileService);
            licensingSettings.Load();


            // Migration stops only when the current settings already have a key and an email and
            // the key reports more than zero reactivations. If the key or email is missing, or the
            // count is zero or less, the old license may overwrite them.
            if(!string.IsNullOrEmpty(licensingSettings.LicenseKey))
            {
                if(!string.IsNullOrEmpty(licensingSettings.Email))
                {
                    int reactivationCount = licensingSettings.GetReactivationsCount(licensingSettings.LicenseKey);
                    if(reactivationCount > 0)
                        return;
                }
            }

            var v3Email = v3LicensingSettings.GetProperty("email");
            var v3Key = v3LicensingSettings.GetProperty("key");
            var v3Signature = v3LicensingSettings.GetProperty("signature");
            var v3Expiration = v3LicensingSettings.GetProperty("expiration");

            // All four old values are required. If any one is null or empty, the current licensing
            // is left as it was.
            if(string.IsNullOrEmpty(v3Email) ||
                string.IsNullOrEmpty(v3Key) ||
                string.IsNullOrEmpty(v3Signature) ||
                string.IsNullOrEmpty(v3Expiration))
                return;

            // The four old values are saved together through the current settings, so the migrated
            // license takes the new storage format.
            licensingSettings.Save(v3Email, v3Key, v3Signature, v3Expiration);            
        }
    }
}
