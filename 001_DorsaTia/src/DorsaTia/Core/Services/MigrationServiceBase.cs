/*
 * Abstract base declaring the same members as IMigrationService: flags for Version3 data and
 * license, async loaders returning Version3 clips and patterns as entry lists, a meta-data step
 * and a synchronous licensing migration, all left to derived classes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorsaTia.Core.Data;

namespace DorsaTia.Core.Services
{
    public abstract class MigrationServiceBase
    {
        public abstract bool Version3DataFound { get; }
        public abstract bool Version3LicenseFound { get; }

        public abstract Task<List<ClipEntry>> GetVersion3HistoryClipsAsync();
        public abstract Task<List<ClipEntry>> GetVersion3FavoriteClipsAsync();
        public abstract Task<List<TimestampPatternEntry>> GetVersion3TimestampPatternsAsync();
        public abstract Task<List<GuidPatternEntry>> GetVersion3GuidPatternsAsync();
        public abstract Task GetVersion3MetaDataAsync();
        public abstract void MigrateLicensingSettings();
    }
}
