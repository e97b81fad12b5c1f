using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Engine;

namespace DorsaTia.Windows.Common.Licensing
{
    /// <summary>
    /// The version 3 licence file, license.dc in the desktop meta folder: "name=value" lines
    /// protected with IEncryptionService.Protect.
    /// </summary>
    public class LicensingSettingsV3
    {
        private readonly IEncryptionService encryptionService;
        private readonly string filePath;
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
            properties = new Dictionary<string, string>();
            if (!File.Exists(filePath))
                return;

            var text = encryptionService.Unprotect(File.ReadAllText(filePath)) ?? string.Empty;
            foreach (var line in text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = line.IndexOf('=');
                if (separator > 0)
                    properties[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
            }
        }

        public string GetProperty(string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : null;
        }

        protected void SetProperty(string name, string value)
        {
            properties[name] = value;
        }

        protected void Store()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, encryptionService.Protect(string.Join("\n", properties.Select(p => p.Key + "=" + p.Value))));
        }
    }
}
