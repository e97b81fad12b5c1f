using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace DorsaTia.Logic.MVC
{
    /// <summary>
    /// Saves and loads the model's data as data-contract XML files in subfolders of one folder.
    /// </summary>
    internal class DorsaTiaSerializer
    {
        private readonly string folder;

        public DorsaTiaSerializer(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// Writes one file at a time, so two saves of the same file do not collide.
        /// </summary>
        public Task SerializeAsync(object data, string fileName, string folderName = Constants.DATA_FOLDER_NAME)
        {
            var filePath = Path.Combine(folder, folderName, fileName);
            return Task.Run(() =>
            {
                lock (this)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    using (var stream = File.Create(filePath))
                        new DataContractSerializer(data.GetType()).WriteObject(stream, data);
                }
            });
        }

        /// <summary>
        /// Gives the default value when the file does not exist.
        /// </summary>
        public Task<T> DeserializeAsync<T>(string fileName, string folderName)
        {
            var filePath = Path.Combine(folder, folderName, fileName);
            if (!File.Exists(filePath))
                return Task.FromResult(default(T));

            return Task.Run(() =>
            {
                lock (this)
                {
                    using (var stream = File.OpenRead(filePath))
                        return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
                }
            });
        }
    }
}
