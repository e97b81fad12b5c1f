using System.IO;
using DorsaTia.Product;

namespace DorsaTia.Win.Common.Engine
{
    public partial class ImageManager
    {
        /// <summary>
        /// Copies a saved image into the Modern edition's temp folder, when that edition is
        /// installed, so both editions find it.
        /// </summary>
        private void CopyFileToLocal(string fileName)
        {
            var localStateFolder = this.fileManager.ModernLocalStateFolder;
            if (!Directory.Exists(localStateFolder))
            {
                return;
            }

            var localTempFolder = Directory.CreateDirectory(Path.Combine(localStateFolder, ProductInfo.TempFolderName)).FullName;
            File.Copy(Path.Combine(this.fileManager.DesktopTempFolder, fileName), Path.Combine(localTempFolder, fileName), true);
        }
    }
}
