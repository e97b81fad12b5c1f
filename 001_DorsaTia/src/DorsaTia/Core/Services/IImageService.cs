using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DorsaTia.Logic.Types;

namespace DorsaTia.Core.Services
{
    public interface IImageService
    {
        string LocalImagesFolder { get; }

        Task<ImageDorsaTia> SaveImageAsync(object imageObject, string existingGuid = null);
        Task<object> LoadImageAsync(string guid, bool plain = false);
        Task<string> CloneImageAsync(string guid);
        Task DeleteUnusedImageFilesAsync(List<string> usedGuids);
        Task SaveCorelInfoAsync(Stream corelInfoMemoryStream, string guid);
        Task<MemoryStream> LoadCorelInfoAsync(string guid);
        string GetImageFileName(string guid, bool plain);
        string GetImageFilePath(string guid, bool plain);
        string GetImageBackupFilePath(string guid, bool plain);
        bool ImageExists(string guid, bool plain);
        Task DeleteImageFileAsync(string guid);
        Task<List<ImageDorsaTia>> EncryptUnencryptedImagesAsync();
        string GetCorelFilePath(string guid, bool plain);
    }
}
