/*
 * Image files keyed by a guid and a plain flag: the folder, file names and paths, backup path,
 * existence test, deletion, encrypting plain images, and the .corel path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorsaTia.Logic.Types;

namespace DorsaTia.Core.Services
{
    public interface IImageService
    {
        string LocalImagesFolder { get; }

        string GetImageFileName(string guid, bool plain);
        string GetImageFilePath(string guid, bool plain);
        string GetImageBackupFilePath(string guid, bool plain);
        bool ImageExists(string guid, bool plain);
        Task DeleteImageFileAsync(string guid);
        Task<List<ImageDorsaTia>> EncryptUnencryptedImagesAsync();
        string GetCorelFilePath(string guid, bool plain);
    }
}
