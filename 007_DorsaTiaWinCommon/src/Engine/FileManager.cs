using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Product;

namespace DorsaTia.Win.Common.Engine
{
    /// <summary>
    /// Folders of the desktop edition under the roaming application data folder, and of the
    /// Modern edition's package under the local one. Images are stored in the temp folder.
    /// </summary>
    public class FileManager
    {
        private static readonly string DesktopFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductInfo.DorsaTiaNameSimple, ProductInfo.Desktop);

        public string DesktopDataFolder
        {
            get { return Path.Combine(DesktopFolder, ProductInfo.DataFolderName); }
        }

        public bool DoesDesktopDataFolderExist
        {
            get { return Directory.Exists(this.DesktopDataFolder); }
        }

        public string DesktopMetaFolder
        {
            get { return Path.Combine(DesktopFolder, ProductInfo.MetaFolderName); }
        }

        /// <summary>
        /// Created on first use.
        /// </summary>
        public string DesktopTempFolder
        {
            get { return Directory.CreateDirectory(Path.Combine(DesktopFolder, ProductInfo.TempFolderName)).FullName; }
        }

        /// <summary>
        /// Exists only where the Modern edition is installed.
        /// </summary>
        public string ModernLocalStateFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    ProductInfo.PackagesFolderName, ProductInfo.ProductModern, ProductInfo.LocalStateFolderName);
            }
        }

        /// <summary>
        /// The names of the image files in the temp folder, without extension.
        /// </summary>
        public Task<List<string>> GetImagesGuidsAsync()
        {
            var guids = Directory.GetFiles(this.DesktopTempFolder, ProductInfo.ImageExtensionFilter)
                .Select(Path.GetFileNameWithoutExtension)
                .ToList();

            return Task.FromResult(guids);
        }

        public Task DeleteUnusedImageFilesAsync(List<string> guids)
        {
            var folder = this.DesktopTempFolder;
            foreach (var guid in guids)
            {
                File.Delete(Path.Combine(folder, guid + ProductInfo.ImageExtension));
            }

            return Task.FromResult(true);
        }
    }
}
