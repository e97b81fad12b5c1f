/*
 * Builds the Core App against a file store in a fresh temporary folder and checks what its Mvx
 * container and view model locator hand out. The constructor registers SafeFileStore under both
 * file store interfaces, initializes the app and mounts its main database. Dispose unmounts that
 * database through the container and deletes the folder. The tests resolve services, or load view
 * models through the app's locator and run their commands. The Mvx collection keeps these tests
 * from running in parallel with other tests that use the same static container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreApp = DorsaTia.Core.App;
using CoreResources = DorsaTia.Core.Properties.Resources;
using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels;
using DorsaTia.Product;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.File;
using Xunit;

namespace DorsaTia.Tests
{
    /// <summary>
    /// The Core App's registrations. AppSetup (a WPF setup) registers the file store before the app
    /// and mounts the database after it; the test does both in its place.
    /// </summary>
    [Collection("Mvx")]
    public class AppRegistrationTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance gives each test its own folder, so no test mounts a
        /// database left behind by another.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DorsaTiaApp" + Guid.NewGuid().ToString("N"));
        private readonly CoreApp app = new CoreApp();

        public AppRegistrationTests()
        {
            Directory.CreateDirectory(folder);
            var fileStore = new SafeFileStore(folder);
            // One instance serves both the sync and the async interface, so both work on the same
            // folder.
            Mvx.RegisterSingleton<IMvxFileStore>(fileStore);
            Mvx.RegisterSingleton<IMvxFileStoreAsync>(fileStore);
            app.Initialize();
            app.MountMainDatabase();
        }

        public void Dispose()
        {
            // The database the app mounted is reached through the container and unmounted before
            // its folder is deleted.
            Mvx.Resolve<ILocalDatabase>().Unmount();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EveryServiceThatDesktopAppShellWindowAndTheServicesAskForIsRegistered()
        {
            // The fixed services the shell and window ask for, plus every constructor parameter
            // type of each creatable Core type whose name ends in Service; Distinct drops a type
            // that appears in both.
            var asked = new[]
                {
                    typeof(ITranslationService), typeof(ILocalDatabase), typeof(ISettingsService), typeof(IBrowsingService), typeof(IWindowService),
                    typeof(IClipboardService), typeof(IAnalyticsService), typeof(IHotkeyService), typeof(IKeyboardService), typeof(IMvxAppStart),
                }
                .Concat(typeof(CoreApp).Assembly.CreatableTypes().EndingWith("Service").SelectMany(s => s.GetConstructors()).SelectMany(c => c.GetParameters()).Select(p => p.ParameterType))
                .Distinct();
            // These hook Win32 (window events, the keyboard, the clipboard viewer) when they are built, so they are not built here.
            var win32 = new[] { typeof(IWindowService), typeof(IClipboardService), typeof(IKeyboardService) };

            // A missing registration makes Resolve throw, and if Resolve returns null the type's
            // name is the assertion message.
            foreach (var type in asked.Except(win32))
                Assert.True(Mvx.Resolve(type) != null, type.Name);
            // DesktopApp casts these to the program's own classes.
            Assert.IsType<TranslationService>(Mvx.Resolve<ITranslationService>());
            Assert.IsType<DorsaTiaViewModelLocator>(app.FindViewModelLocator());
        }

        [Fact]
        public void AKeyOfTheWrongFormatIsNotSentToTheLicenceServer_AndLeavesAStatus()
        {
            var enterLicense = (EnterLicenseViewModel)app.FindViewModelLocator().Load(typeof(EnterLicenseViewModel));
            // A key with only three groups fails the format check, so ActivateCommand stops before
            // any server call and sets Status.
            enterLicense.Key = "ABCDE-12345-FGHIJ";
            enterLicense.Email = "user@mail.example";

            enterLicense.ActivateCommand.Execute();

            Assert.Equal(CoreResources.EnterLicense_WrongKeyFormat, enterLicense.Status);
            // Neither activated nor validated with the server.
            Assert.Null(((LicensingServiceBase)Mvx.Resolve<ILicensingService>()).LicenseValidationResult);
        }

        [Fact]
        public void TheBuyLinkOpensTheBuyPage()
        {
            var browsing = new OpenedUrls();
            // Registered before the view model is loaded, so the command's URL lands in the list
            // and no browser opens.
            Mvx.RegisterSingleton<IBrowsingService>(browsing);
            var license = (LicenseViewModel)app.FindViewModelLocator().Load(typeof(LicenseViewModel));

            license.BuyDesktopCommand.Execute();

            Assert.Equal(new[] { ProductInfo.BuyDesktopUrl }, browsing.Urls);
        }

        private class OpenedUrls : IBrowsingService
        {
            public readonly List<string> Urls = new List<string>();

            public void TryToOpenUrl(string url, string dialogCaption = null, string dialogMessage = null)
            {
                Urls.Add(url);
            }
        }
    }
}
