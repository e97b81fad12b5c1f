using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface ICloudService
    {
        event EventHandler<CloudConnectionChangedEventArgs> CloudConnectionChanged;

        Task<bool> HasLinkedAccountAsync();
        Task LinkAccountAsync(ICloudServiceLinker cloudServiceLinker);
        Task UnlinkAccountAsync();
        Task FinishLinkingAccountAsync();
        Task<bool> CloudFileExistsAsync(string storeCloudFilePath);
        Task UploadFileToCloudAsync(string storeFilePath, string storeCloudFilePath);
        Task<bool> DownloadFileFromCloudAsync(string storeCloudFilePath, string storeFilePath);
        Task DeleteCloudFileAsync(string storeCloudFilePath);
        Task<List<string>> GetFilesAsync(string storeCloudFolderPath);
    }
}
