/*
 * Holds licence properties as a string dictionary in memory. Load replaces the dictionary by
 * unprotecting the file text and deserializing it. Store does the reverse: it serializes, protects
 * and writes the file. Subclasses pick their own path through the protected constructor and change
 * values with SetProperty before calling Store.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Engine;

namespace DorsaTia.Windows.Common.Licensing
{
    /// <summary>
    /// The version 3 licence file, license.dc in the desktop meta folder: its properties as a
    /// data-contract dictionary, protected with IEncryptionService.Protect.
    /// </summary>
    public class LicensingSettingsV3
    {
        /// <summary>
        /// A single shared serializer is used by both Load and Store, so the two agree on the
        /// format.
        /// </summary>
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, string>));

        private readonly IEncryptionService encryptionService;
        private readonly string filePath;
        /// <summary>
        /// Starts empty, so GetProperty returns null before any Load.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        public LicensingSettingsV3(FileManager fileManager, IEncryptionService encryptionService)
            : this(Path.Combine(fileManager.DesktopMetaFolder, "license.dc"), encryptionService)
        {
        }

        protected LicensingSettingsV3(string filePath, IEncryptionService encryptionService)
        {
            this.filePath = filePath;
            this.encryptionService = encryptionService;
        }

        /// <summary>
        /// A missing file leaves every property null.
        /// </summary>
        public void Load()
        {
            // The dictionary is reset first, so a missing file, or an Unprotect or deserialization
            // error, leaves no earlier values behind.
            properties = new Dictionary<string, string>();
            if (!File.Exists(filePath))
                return;

            using (var reader = XmlReader.Create(new StringReader(encryptionService.Unprotect(File.ReadAllText(filePath)))))
                properties = (Dictionary<string, string>)Serializer.ReadObject(reader);
        }

        public string GetProperty(string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : null;
        }

        protected void SetProperty(string name, string value)
        {
            // Overwrites any existing value. Only memory changes until Store is called.
            properties[name] = value;
        }

        protected void Store()
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
                Serializer.WriteObject(writer, properties);

            // Creates the folder when needed. WriteAllText replaces any earlier file.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, encryptionService.Protect(text.ToString()));
        }
    }
}
