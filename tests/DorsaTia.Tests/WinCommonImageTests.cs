/*
 * Checks that ImageManager deletes the .jpg files in the desktop temp folder whose names are
 * missing from a given GUID list and keeps the listed ones. The test writes two GUID-named files
 * into the real folder and removes both in finally, whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Win.Common.Engine;
using Xunit;

namespace DorsaTia.Tests
{
    public class WinCommonImageTests
    {
        [Fact]
        public async Task UnusedImageFilesAreDeletedAndUsedOnesKept()
        {
            var folder = new FileManager().DesktopTempFolder;
            var used = Guid.NewGuid().ToString();
            var unused = Guid.NewGuid().ToString();
            File.WriteAllText(Path.Combine(folder, used + ".jpg"), "x");
            File.WriteAllText(Path.Combine(folder, unused + ".jpg"), "x");
            // Every image already in the folder counts as used, so only the test's own file goes.
            var usedGuids = Directory.GetFiles(folder, "*.jpg").Select(Path.GetFileNameWithoutExtension).Where(g => g != unused).ToList();

            try
            {
                // Awaited so the assertions run only after the deletion finishes.
                await new ImageManager().DeleteUnusedImageFilesAsync(usedGuids);

                Assert.False(File.Exists(Path.Combine(folder, unused + ".jpg")));
                Assert.True(File.Exists(Path.Combine(folder, used + ".jpg")));
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also works after a
                // successful delete.
                File.Delete(Path.Combine(folder, used + ".jpg"));
                File.Delete(Path.Combine(folder, unused + ".jpg"));
            }
        }
    }
}
