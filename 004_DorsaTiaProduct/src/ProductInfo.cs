/*
 * Holds compile-time constants shared across the program: version, edition and package
 * identifiers, per-list item limits, web and store links, folder and file names, support text, the
 * update feed and registry paths. Every member is const, so each value is copied into any assembly
 * that references it, and changing one means rebuilding those callers too. Several constants are
 * assembled from others (edition aliases, the store link, the image filter and the error message),
 * so they follow their sources without edits.
 */
using System;

namespace DorsaTia.Product
{
    public static class ProductInfo
    {
        public const string Version = "3.2.78.1348";
        public const string DorsaTiaName = "Clipà.Vu";
        public const string DorsaTiaNameSimple = "DorsaTia";

        #region Desktop
        public const string ProductNameDesktop = "Clipà.Vu Desktop";
        public const string GoogleAnalyticsTrackingIdDesktop = "GA_TRACKING_ID_DESKTOP";
        public const int ProductIdDesktop = 39;
        #endregion

        #region Modern
        public const string EditionModernDev = "Dev";
        public const string EditionModernFree = "Free";
        public const string EditionModernLite = "Lite";
        public const string EditionModernPro = "Pro";

        public const string ProductNameModern = "Clipà.Vu Pro";
        public const string BugSenseApiKeyModern = "BUGSENSE_API_KEY";

        public const string ModernProFolderName = "PACKAGE_NAME_PUBLISHER_ID";
        public const string PackageProModernNamePart1 = "PACKAGE_NAME_";
        /// <summary>
        /// Repeats the Version text literally instead of concatenating Version, so editing Version
        /// alone leaves this package string unchanged.
        /// </summary>
        public const string PackageProModern = "PACKAGE_NAME_3.2.78.1348_neutral__PUBLISHER_ID";

        /// <summary>
        /// EditionModern, ProductModern and PackageModern alias the Pro values, so code reading
        /// these three always gets the Pro edition's strings without naming Pro directly.
        /// </summary>
        public const string EditionModern = EditionModernPro;
        public const string ProductModern = ModernProFolderName;
        public const string PackageModern = PackageProModern;
        public const string GoogleAnalyticsTrackingIdModern = "GA_TRACKING_ID_MODERN";
        #endregion

        public const bool IsLimited = true;

        /// <summary>
        /// Fixed maximum item counts: 999 for history and 99 for each of the other lists.
        /// </summary>
        public const int HistoryLimit = 999;
        public const int FavoritesLimit = 99;
        public const int TimestampLimit = 99;
        public const int GuidPatternsLimit = 99;
        public const int ImagesLimit = 99;

        #region ReferenceURLs
        public const string WebSiteUrl = "http://www.product-site.example";
        public const string FacebookUrl = "http://facebook.com/product-page";
        public const string DownloadsUrl = "http://www.product-site.example/download.htm";

        public const string BuyDesktopUrl = "http://www.product-site.example/buy-desktop-edition.htm";

        public const string InfoUrl = "http://www.product-site.example/pool/vzor/upload/Products/DorsaTia/Modern/InfoPro.html";
        public const string InfoUrlNoDesktop = "http://www.product-site.example/pool/vzor/upload/Products/DorsaTia/Modern/InfoProNoDesktop.html";
        /// <summary>
        /// The ms-appx-web scheme addresses files inside the app package, so these local pages
        /// match the two remote InfoUrl pages above without a network request.
        /// </summary>
        public const string InfoUrlLocal = "ms-appx-web:///InfoCenter/InfoPro.html";
        public const string InfoUrlNoDesktopLocal = "ms-appx-web:///InfoCenter/InfoProNoDesktop.html";

        public const string ProInWindowsStoreWeb = "http://apps.microsoft.com/windows/en-us/app/APP_NAME/APP_ID";
        /// <summary>
        /// Appends ProductModern, itself ModernProFolderName, to the store protocol prefix, so this
        /// URI changes whenever that folder name does.
        /// </summary>
        public const string ProInWindowsStore = "ms-windows-store:PDP?PFN=" + ProductInfo.ProductModern;
        #endregion

        public const int RemainingTrialDaysReminder = 8;

        #region Folders

        #region Names
        public const string Desktop = "Desktop";
        public const string Modern = "Modern";

        public const string PackagesFolderName = "Packages";
        public const string LocalStateFolderName = "LocalState";
        public const string DataFolderName = "Data";
        public const string MetaFolderName = "Meta";
        public const string TempFolderName = "Temp";
        public const string BackupFolderName = "Backup";
        #endregion

        #region FileNames
        public const string HistoryFileName = "History.Vu";
        public const string FavoritesFileName = "Favorites.Vu";
        public const string TimestampPatternsFileName = "Timestamps.Vu";
        public const string GuidPatternsFileName = "Guids.Vu";

        public const string MetaDataFileName = "Meta.Vu";

        public const string StoreFileName = "Store.Vu";
        public const string KeyFileName = "Info.Vu";
        public const string VersionFileName = "Version.Vu";
        public const string LicensingFileName = "Deja.Vu";

        /// <summary>
        /// These older names use a name prefix and an .xml extension, so they never clash with the
        /// .Vu names above.
        /// </summary>
        public const string HistoryFileNameOld = "DorsaTia.History.xml";
        public const string FavoritesFileNameOld = "DorsaTia.Favorites.xml";
        public const string TimestampPatternsFileNameOld = "DorsaTia.Timestamps.xml";
        public const string GuidPatternsFileNameOld = "DorsaTia.Guids.xml";

        public const string MetaDataFileNameOld = "DorsaTia.MetaData.xml";
        #endregion

        #region Extensions
        public const string ImageExtension = ".jpg";
        /// <summary>
        /// Concatenation at compile time yields the wildcard pattern "*.jpg", and it follows
        /// ImageExtension if that changes.
        /// </summary>
        public const string ImageExtensionFilter = "*" + ProductInfo.ImageExtension;
        #endregion

        #endregion

        #region Support
        public const string SupportEmail = "support@product-site.example";

        /// <summary>
        /// The {0} placeholder takes the contact address (SupportEmail), filled in by string.Format.
        /// </summary>
        public const string ErrorMessage = "The application experienced a problem. It has been reported and will be fixed. You will be informed about the new version automatically while using this product. \r\n\r\n" +
            "In case you cannot use " + ProductInfo.DorsaTiaName + " because of this problem please contact us on {0}.";
        #endregion

        #region AutoUpdate

        public const string AutoUpdateInfoUrl = "http://updates.product-site.example/Products/App_Downloads/Desktop/UpdateInfo.xml";
        #endregion

        #region Registry
        /// <summary>
        /// Verbatim strings keep the backslashes literal; these are key paths relative to a hive
        /// the caller picks, and the AutoUpdate key is a subkey of RegistryDesktop.
        /// </summary>
        public const string RegistryDesktop = @"Software\DorsaTia";
        public const string RegistryDesktopAutoupdate = @"Software\DorsaTia\AutoUpdate";
        #endregion
    }
}
