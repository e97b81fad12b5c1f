using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using DorsaTia.Win.Common.Engine;

namespace DorsaTia.Windows.Common.Engine
{
    /// <summary>
    /// Reads the data-contract files that version 3 kept in the desktop data folder.
    /// </summary>
    public class DorsaTiaSerializer
    {
        private readonly FileManager fileManager;

        public DorsaTiaSerializer(FileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        /// <summary>
        /// Returns the default value when the file does not exist. The root element, whatever its
        /// name, is read as the object named by <paramref name="name"/>.
        /// </summary>
        public Task<T> DeserializeAsync<T>(string name, string fileName)
        {
            var filePath = Path.Combine(fileManager.DesktopDataFolder, fileName);
            if (!File.Exists(filePath))
                return Task.FromResult(default(T));

            return Task.Run(() =>
            {
                var serializer = new DataContractSerializer(typeof(T), name, string.Empty);
                using (var reader = XmlReader.Create(filePath))
                    return (T)serializer.ReadObject(reader, false);
            });
        }
    }
}
