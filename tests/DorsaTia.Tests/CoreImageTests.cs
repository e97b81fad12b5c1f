/*
 * Registers a file store and an encryption service in the Mvx container, then has
 * ImageDesktopService save Corel info twice under one GUID and load it back.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorsaTia.Core.Services;
using DorsaTia.Windows.Desktop.Services;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using Xunit;

namespace DorsaTia.Tests
{
    [Collection("Mvx")]
    public class CoreImageTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DorsaTiaImages" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The recursive delete removes the Images folder and anything the service wrote under
            // it.
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task SavingCorelInfoAgainReplacesIt()
        {
            var fileStore = new SafeFileStore(folder);
            // These registrations come before ImageDesktopService is built, and its constructor
            // takes no arguments.
            Mvx.RegisterSingleton<IMvxFileStore>(fileStore);
            Mvx.RegisterSingleton<IMvxFileStoreAsync>(fileStore);
            Mvx.RegisterSingleton<IEncryptionService>(new EncryptionDesktopService());
            // On Windows the service's "Images\Backup" folder makes it; here that is one folder name.
            Directory.CreateDirectory(Path.Combine(folder, "Images"));
            var images = new ImageDesktopService();
            var guid = Guid.NewGuid().ToString();

            // Two one-byte streams go under the same GUID and only the second byte comes back, so
            // a second save replaces the first and does not append to it.
            await images.SaveCorelInfoAsync(new MemoryStream(new byte[] { 1 }), guid);
            await images.SaveCorelInfoAsync(new MemoryStream(new byte[] { 2 }), guid);

            Assert.Equal(new byte[] { 2 }, (await images.LoadCorelInfoAsync(guid)).ToArray());
        }
    }
}
