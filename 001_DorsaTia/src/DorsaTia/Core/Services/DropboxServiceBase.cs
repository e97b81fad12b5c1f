/*
 * Keeps the Dropbox link in step with the settings. A saved token and secret give a linked session
 * that is checked in the background. Linking hands off to a linker, FinishLinkingAccountAsync
 * saves the resulting login, and unlinking revokes the token and clears the settings. Changes are
 * announced through CloudConnectionChanged: false when a link is lost or removed, true after
 * linking.
 */
using System;
using System.Threading.Tasks;
using DorsaTia.Core.Exceptions;
using DropNetRT.Exceptions;
using MvvmCross.Platform;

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
        {
            Settings = Mvx.Resolve<ISettingsService>();
            // A missing token or secret counts as unlinked: a client without a user login is
            // built, and no polling starts.
            if (string.IsNullOrEmpty(Settings.DropboxToken) || string.IsNullOrEmpty(Settings.DropboxSecret))
            {
                CloudSession = new DropboxClient(AppKey, AppSecret);
                CloudSession.SetUseSandbox(true);
                return;
            }

            SetUpDropboxClient(Settings.DropboxToken, Settings.DropboxSecret);
            // The check runs on a pool thread, so the constructor returns before it finishes.
            StartPolling();
        }

        public event EventHandler<CloudConnectionChangedEventArgs> CloudConnectionChanged;

        protected ISettingsService Settings { get; private set; }
        protected DropboxClient CloudSession { get; set; }

        public virtual void StartPolling()
        {
            // The task is neither kept nor awaited; CheckDropboxChangesAsync catches its own
            // exceptions, so none are left unobserved.
            Task.Run(() => CheckDropboxChangesAsync());
        }

        /// <summary>
        /// Tells listeners when a saved link no longer works.
        /// </summary>
        protected async Task CheckDropboxChangesAsync()
        {
            try
            {
                // With no saved token there is no link to lose, so nothing is fired.
                if (string.IsNullOrEmpty(Settings.DropboxToken)) return;
                // Only a lost link is announced here; a working link fires no event.
                if (!await HasLinkedAccountAsync()) FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(false));
            }
            catch (Exception ex)
            {
                // Handled as a warning, since this runs detached and has no caller to throw to.
                BugHandler.Handle(ex);
            }
        }

        protected void SetUpDropboxClient(string token, string secret)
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
            // A missing or invalid login returns false before any account call; GetTokenAsync
            // already turns its own DropboxException into null.
            if (LoginChecker.IsInvalid(await CloudSession.GetTokenAsync())) return false;

            try
            {
                await CloudSession.GetAccountInfoAsync();
                return true;
            }
            catch (DropboxException)
            {
                // Only a DropboxException from the account call means false; other exceptions
                // reach the caller.
                return false;
            }
        }

        public async Task LinkAccountAsync(ICloudServiceLinker cloudServiceLinker)
        {
            // Already linked means nothing to do; otherwise the linker receives this service to
            // request the link.
            if (await HasLinkedAccountAsync()) return;
            await cloudServiceLinker.RequestLinkedAccountAsync(this);
        }

        public async Task UnlinkAccountAsync()
        {
            // Without a working link there is nothing to revoke, so settings and listeners are
            // left unchanged.
            if (!await HasLinkedAccountAsync()) return;

            try
            {
                // A failed revoke is reported but does not stop the local unlink below.
                await CloudSession.GetClient().DisableAccessToken();
            }
            catch (DropboxException ex)
            {
                BugHandler.Report(ex);
            }

            // Empty values make the next constructor take its unlinked path.
            Settings.DropboxToken = Settings.DropboxSecret = string.Empty;
            FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(false));
        }

        public async Task FinishLinkingAccountAsync()
        {
            var userLogin = await CloudSession.GetTokenAsync();
            // The login and a successful account call are both needed before anything is saved;
            // otherwise the method returns without firing.
            if (LoginChecker.IsInvalid(userLogin) || !await HasLinkedAccountAsync()) return;

            Settings.DropboxToken = userLogin.Token;
            Settings.DropboxSecret = userLogin.Secret;
            // The session is rebuilt from the saved values so it matches the settings, and then
            // polling and the true event follow.
            SetUpDropboxClient(userLogin.Token, userLogin.Secret);
            StartPolling();
            FireCloudConnectionChanged(new CloudConnectionChangedEventArgs(true));
        }
    }
}
