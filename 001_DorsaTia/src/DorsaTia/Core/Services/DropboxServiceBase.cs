using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DorsaTia.Core.Exceptions;
using DropNetRT.Exceptions;
using DropNetRT.Models;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// Dropbox as the cloud store, through a DropboxClient session. The parameterless constructor
    /// resolves its services and opens the session from the saved token and secret.
    /// </summary>
    public abstract class DropboxServiceBase : ICloudService
    {
        internal const string AppKey = "DROPBOX_APP_KEY";
        private const string AppSecret = "DROPBOX_APP_SECRET";

        protected DropboxServiceBase()
            : this(Mvx.Resolve<ISettingsService>(), Mvx.Resolve<IMvxFileStore>(), Mvx.Resolve<IMvxFileStoreAsync>())
        {
            if (string.IsNullOrEmpty(Settings.DropboxToken) || string.IsNullOrEmpty(Settings.DropboxSecret))
            {
                CloudSession = new DropboxClient(AppKey, AppSecret);
                CloudSession.SetUseSandbox(true);
                return;
            }

            SetUpDropaVuClient(Settings.DropboxToken, Settings.DropboxSecret);
            StartPolling();
        }

        protected DropboxServiceBase(ISettingsService settings, IMvxFileStore fileStore, IMvxFileStoreAsync fileStoreAsync)
        {
            Settings = settings;
            FileStore = fileStore;
            FileStoreAsync = fileStoreAsync;
        }

        public event EventHandler<CloudConnectionChangedEventArgs> CloudConnectionChanged;

        protected ISettingsService Settings { get; private set; }
        protected IMvxFileStore FileStore { get; private set; }
        protected IMvxFileStoreAsync FileStoreAsync { get; private set; }
        protected DropboxClient CloudSession { get; set; }

        public virtual void StartPolling()
        {
            Task.Run(() => CheckDropboxChangesAsync());
        }

        /// <summary>
        /// Tells listeners when a saved link no longer works.
        /// </summary>
        protected async Task CheckDropboxChangesAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(Settings.DropboxToken)) return;
                if (!await HasLinkedAccountAsync()) FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(false));
            }
            catch (Exception ex)
            {
                BugHandler.Handle(ex);
            }
        }

        protected void SetUpDropaVuClient(string token, string secret)
        {
            CloudSession = new DropboxClient(AppKey, AppSecret, token, secret);
            CloudSession.SetUseSandbox(true);
        }

        protected void FireCloudConnectionChanged(CloudConnectionChangedEventArgs e)
        {
            CloudConnectionChanged?.Invoke(this, e);
        }

        public virtual async Task<bool> HasLinkedAccountAsync()
        {
            if (LoginChecker.IsInvalid(await CloudSession.GetTokenAsync())) return false;

            try
            {
                await CloudSession.GetAccountInfoAsync();
                return true;
            }
            catch (DropboxException)
            {
                return false;
            }
        }

        public async Task LinkAccountAsync(ICloudServiceLinker cloudServiceLinker)
        {
            if (await HasLinkedAccountAsync()) return;
            await cloudServiceLinker.RequestLinkedAccountAsync(this);
        }

        public async Task UnlinkAccountAsync()
        {
            if (!await HasLinkedAccountAsync()) return;

            try
            {
                await CloudSession.GetClient().DisableAccessToken();
            }
            catch (DropboxException ex)
            {
                BugHandler.Report(ex);
            }

            Settings.DropboxToken = Settings.DropboxSecret = string.Empty;
            FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(false));
        }

        public async Task FinishLinkingAccountAsync()
        {
            var userLogin = await CloudSession.GetTokenAsync();
            if (LoginChecker.IsInvalid(userLogin) || !await HasLinkedAccountAsync()) return;

            Settings.DropboxToken = userLogin.Token;
            Settings.DropboxSecret = userLogin.Secret;
            SetUpDropaVuClient(userLogin.Token, userLogin.Secret);
            StartPolling();
            FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(true));
        }

        public async Task<bool> CloudFileExistsAsync(string storeCloudFilePath)
        {
            try
            {
                var metadata = await CloudSession.GetClient().GetMetaData(storeCloudFilePath);
                return metadata != null && !metadata.IsDirectory && !string.IsNullOrEmpty(metadata.Path);
            }
            catch (DropboxException)
            {
                return false;
            }
        }

        public async Task UploadFileToCloudAsync(string storeFilePath, string storeCloudFilePath)
        {
            if (!FileStore.Exists(storeFilePath)) return;

            var slash = storeCloudFilePath.LastIndexOf('/');
            var cloudFolder = slash <= 0 ? "/" : storeCloudFilePath.Substring(0, slash);
            var fileName = storeCloudFilePath.Substring(slash + 1);
            await FileStoreAsync.TryReadBinaryFileAsync(storeFilePath, async stream =>
            {
                try
                {
                    return await CloudSession.GetClient().Upload(cloudFolder, fileName, stream) != null;
                }
                catch (Exception ex) when (ex is DropboxException || ex is TaskCanceledException)
                {
                    return false;
                }
            });
        }

        public async Task<bool> DownloadFileFromCloudAsync(string storeCloudFilePath, string storeFilePath)
        {
            try
            {
                using (var stream = await CloudSession.GetClient().GetFileStream(storeCloudFilePath))
                {
                    if (stream == null) return false;

                    await FileStoreAsync.WriteFileAsync(storeFilePath, stream.CopyToAsync);
                    return true;
                }
            }
            catch (Exception ex) when (ex is DropboxException || ex is TaskCanceledException || ex is WebException
                                       || ex is HttpRequestException || ex is IOException)
            {
                return false;
            }
        }

        public async Task DeleteCloudFileAsync(string storeCloudFilePath)
        {
            try
            {
                await CloudSession.GetClient().Delete(storeCloudFilePath);
            }
            catch (DropboxException)
            {
            }
        }

        public async Task<List<string>> GetFilesAsync(string storeCloudFolderPath)
        {
            try
            {
                var metadata = await CloudSession.GetClient().GetMetaData(storeCloudFolderPath);
                if (metadata != null && metadata.IsDirectory && metadata.Contents != null)
                {
                    return metadata.Contents.Cast<Metadata>().Where(m => !m.IsDirectory).Select(m => m.Name).ToList();
                }
            }
            catch (DropboxException)
            {
            }

            return new List<string>();
        }
    }
}
