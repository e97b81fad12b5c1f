/*
 * Adapts a Dropbox client to the app's cloud-service contract. The constructor builds one client,
 * with the stored token and secret when both are present and without them otherwise, and hands it
 * to the base class as the session. Linking goes through an external linker.
 * FinishLinkingAccountAsync then verifies the token with a live account call, saves token and
 * secret to settings, starts change polling and raises a connection-changed event. Unlinking
 * revokes the token, clears both settings and raises the event with false. The file operations
 * turn Dropbox errors into false, an empty list or silence instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Services;
using DropNetRT.Exceptions;
using DropNetRT.Models;
using JanZeman.Com.Generic.System;
using JanZeman.Com.Generic.System.IO;
using MvvmCross.Plugins.File;

namespace DorsaTia.Windows.Shared.Services
{
    public class DropboxCloudUniversalService : DropboxServiceBase, ICloudService
    {
        /// <summary>
        /// Built once in the constructor and never replaced, so every call below goes through this
        /// one client.
        /// </summary>
        private readonly DropboxClient dropBoxClient;

        public DropboxCloudUniversalService(ISettingsService settings, IMvxFileStore fileStore,
            IMvxFileStoreAsync fileStoreAsync)
            : base(settings, fileStore, fileStoreAsync)
        {
            // The stored pair is used only when both parts are non-empty; a lone token or a lone
            // secret falls through to the app-only client.
            if (!string.IsNullOrEmpty(Settings.DropboxToken) && !string.IsNullOrEmpty(Settings.DropboxSecret))
            {
                //Users have already authorized with your app. 
                //Start using the API immediately.

                dropBoxClient = new DropboxClient("DROPBOX_APP_KEY", "DROPBOX_APP_SECRET", Settings.DropboxToken,
                    Settings.DropboxSecret);
                dropBoxClient.SetUseSandbox(true);
            }
            else
            {
                //We need to acquire an OAuth Token.
                //Initialize DropNet with your Application Key and Secret.
                dropBoxClient = new DropboxClient("DROPBOX_APP_KEY", "DROPBOX_APP_SECRET");
                dropBoxClient.SetUseSandbox(true);
            }

            // Gives the base class the same client instance this class uses directly.
            CloudSession = dropBoxClient;


            // Starts no thread when either credential is empty, so an unlinked start does not
            // poll.
            StartPolling();
        }


        public async override Task<bool> HasLinkedAccountAsync()
        {
            // A link counts only if the token passes the checker and a real account-info request
            // succeeds. A DropboxException from that request means "not linked"; other exceptions
            // propagate to the caller.
            var userLogin = await dropBoxClient.GetTokenAsync();
            if (LoginChecker.IsInvalid(userLogin))
            {
                return false;
            }

            try
            {
                await dropBoxClient.GetAccountInfoAsync();
            }
            catch (DropboxException)
            {
                return false;
            }

            return true;
        }

        
        public async Task LinkAccountAsync(ICloudServiceLinker cloudServiceLinker)
        {
            // An already linked account returns at once, without involving the linker.
            if (await HasLinkedAccountAsync())
                return;
            await cloudServiceLinker.RequestLinkedAccountAsync(this);
        }

        public async Task UnlinkAccountAsync()
        {
            if (await HasLinkedAccountAsync())
            {
                try
                {
                    // A failed revoke is reported but not rethrown, so the local credentials below
                    // are still cleared and the event still fires.
                    await dropBoxClient.GetClient().DisableAccessToken();
                }
                catch (DropboxException ex)
                {
                    BugHandler.Report(ex);
                }

                // The chained assignment empties both values, which makes the constructor and
                // StartPolling treat the account as unlinked afterwards.
                Settings.DropboxToken = Settings.DropboxSecret = string.Empty;

                FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(false));
            }
        }

        public async Task FinishLinkingAccountAsync()
        {
            // An invalid token or a failed account check returns silently, with settings untouched
            // and no event raised.
            var userLogin = await dropBoxClient.GetTokenAsync();

            if (LoginChecker.IsInvalid(userLogin))
            {
                return;
            }

            if (await HasLinkedAccountAsync() == false)
            {
                return;
            }


            // The credentials are persisted only after the live check has passed.
            Settings.DropboxToken = userLogin.Token;
            Settings.DropboxSecret = userLogin.Secret;

            StartPolling();

            FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(true));
        }

        public async Task<bool> CloudFileExistsAsync(string storeCloudFilePath)
        {
            var exists = false;

            try
            {
                // True only for a file entry with a non-empty path. A folder at that path, a null
                // result or any DropboxException gives false.
                var metadata = await dropBoxClient.GetClient().GetMetaData(storeCloudFilePath);

                if (metadata != null && !metadata.IsDirectory && !string.IsNullOrEmpty(metadata.Path))
                {
                    exists = true;
                }
            }
            catch (DropboxException)
            {
            }

            return exists;
        }

        public async Task<bool> UploadFileToCloudAsync(string storeFilePath, string storeCloudFilePath)
        {
            // When the local file does not exist, nothing is uploaded and false is returned.
            if (FileStore.Exists(storeFilePath))
            {
                // The callback's bool becomes the result. Dropbox errors and cancellation inside
                // the upload map to false.
                return await FileStoreAsync.TryReadBinaryFileAsync(storeFilePath, async stream =>
                {
                    // For "/Backups/data.db" this yields "data.db". The folder part is passed to
                    // Upload separately.
                    var fileName = Path.GetFileName(storeCloudFilePath);
                    // Remove Name and Slash from Path to upload in this direcotry.
                    var path = storeCloudFilePath.GetPath('/');
                    try
                    {
                        var metadata = await dropBoxClient.GetClient().Upload(path, fileName, stream);
                        return metadata != null;
                    }
                    catch (DropboxException)
                    {
                        return false;
                    }
                    catch (TaskCanceledException)
                    {
                        return false;
                    }
                });
            }

            return false;
        }

        public async Task<bool> DownloadFileFromCloudAsync(string storeCloudFilePath, string storeFilePath)
        {
            try
            {
                using (var stream = await dropBoxClient.GetClient().GetFileStream(storeCloudFilePath))
                {
                    // A null stream means nothing is written locally and the download counts as
                    // failed.
                    if (stream == null)
                        return false;

                    // Passing CopyToAsync as the writer copies the cloud stream into whatever
                    // stream the file store opens for the target path.
                    await FileStoreAsync.WriteFileAsync(storeFilePath, stream.CopyToAsync);
                    return true;
                }
            }
            catch (DropboxException)
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (WebException)
            {
            }
            catch (HttpRequestException)
            {
            }
            catch (IOException)
            {
            }
            catch (Exception ex)
            {
                // Catch clauses are tried in order, so only exceptions of none of the types above
                // reach here. A disk-full error returns false; anything else is rethrown.
                if (ex.IsWindowsDiskFull())
                {
                    return false;
                }

                throw;
            }
            
            return false;
        }

        public async Task DeleteCloudFileAsync(string storeCloudFilePath)
        {
            try
            {
                // Failures are swallowed, so callers cannot tell whether the delete happened.
                await dropBoxClient.GetClient().Delete(storeCloudFilePath);
            }
            catch (DropboxException)
            {
            }
        }

        public async Task<List<string>> GetFilesAsync(string storeCloudFolderPath)
        {
            var filesInDropbox = new List<string>();
            try
            {
                // Returns bare names, not paths, of the folder's non-directory entries. A file
                // path, an empty folder or a DropboxException yields an empty list.
                var metaData = await dropBoxClient.GetClient().GetMetaData(storeCloudFolderPath);

                if (metaData != null && metaData.IsDirectory
                    && metaData.Contents != null && metaData.Contents.Count != 0)
                {
                    filesInDropbox.AddRange(metaData.Contents
                        .Cast<Metadata>()
                        .Where(a => a.IsDirectory == false)
                        .Select(a => a.Name));
                }
            }
            catch (DropboxException)
            {
            }

            return filesInDropbox;
        }


        
        private void StartPolling()
        {
            // CHECK FOR CHANGES IF DBX CONNECTION EXISTS
            if (string.IsNullOrEmpty(Settings.DropboxToken) || string.IsNullOrEmpty(Settings.DropboxSecret))
            {
                return;
            }

            // The client is configured with the stored pair before the polling thread starts.
            SetUpDropboxClient(Settings.DropboxToken, Settings.DropboxSecret);

            // Each call that gets past the credential check starts another dedicated thread.
            var changesThread = new Thread(CheckDropboxChangesUniversalAsync);
            changesThread.Start();

        }

        /// <summary>
        /// Wraps the base call in a parameterless void method so it fits the Thread constructor.
        /// The thread's body ends when CheckDropboxChangesAsync returns.
        /// </summary>
        private void CheckDropboxChangesUniversalAsync()
        {
            CheckDropboxChangesAsync();
        }
    }
}
