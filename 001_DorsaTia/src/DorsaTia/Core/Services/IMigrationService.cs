/*
 * Tells whether Version3 data and a Version3 license are present, loads Version3 history and
 * favorite clips, timestamp and GUID patterns as entry lists, fetches Version3 meta data, and
 * migrates licensing settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorsaTia.Core.Data;

namespace DorsaTia.Core.Services
{
    public interface IMigrationService
    {
        bool Version3DataFound { get; }
        bool Version3LicenseFound { get; }

        Task<List<ClipEntry>> GetVersion3HistoryClipsAsync();
        Task<List<ClipEntry>> GetVersion3FavoriteClipsAsync();
        Task<List<TimestampPatternEntry>> GetVersion3TimestampPatternsAsync();
        Task<List<GuidPatternEntry>> GetVersion3GuidPatternsAsync();
        Task GetVersion3MetaDataAsync();
        void MigrateLicensingSettings();
    }
}
