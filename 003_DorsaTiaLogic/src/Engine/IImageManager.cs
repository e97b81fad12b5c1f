using System.Collections.Generic;
using System.Threading.Tasks;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Engine
{
    /// <summary>
    /// Stores clipboard images as files named after a GUID.
    /// </summary>
    public interface IImageManager
    {
        Task<ImageDorsaTia> SaveImageAsync(object imageObject);

        Task<object> LoadImageAsync(string guid);

        Task<string> CloneImageAsync(string guid);

        string GetImageFilePath(string guid);

        Task DeleteImageFileAsync(string guid);

        Task DeleteUnusedImageFilesAsync(List<string> usedGuids);
    }
}
