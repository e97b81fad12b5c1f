/*
 * Base for Facebook services: holds the session token and user name, resolves settings on first
 * use, and sorts errors. Offline errors are dropped, OAuth errors are logged and revoke the
 * session, and any other error is logged as a handled warning. Subclasses decide which exceptions
 * count as offline or OAuth ones, and fetch likes and posts.
 */
using System;
using System.Collections.Generic;
using DorsaTia.Core.Exceptions;
using MvvmCross.Platform;

namespace DorsaTia.Core.Services
{
    public abstract class FacebookServiceBase
    {
        private ISettingsService settings;

        protected string ApiKey
        {
            get { return "FACEBOOK_APP_ID"; }
        }

        protected string AccessToken { get; set; }
        protected string UserName { get; set; }

        protected ISettingsService Settings
        {
            // Resolution waits until the first access and is then kept in the field.
            get { return settings ?? (settings = Mvx.Resolve<ISettingsService>()); }
        }

        protected abstract bool IsOfflineException(Exception ex);
        protected abstract bool IsOAuthException(Exception ex);
        public abstract List<Like> GetLikes();
        public abstract List<Post> GetPosts();

        /// <summary>
        /// Forgets the session and the stored token and checks.
        /// </summary>
        public virtual void RevokeAuth()
        {
            AccessToken = null;
            UserName = null;
            Settings.FacebookAccessToken = string.Empty;
            Settings.FacebookName = string.Empty;
            // The check flags are cleared, but their check times are left as they are.
            Settings.FacebookLikeCheck = false;
            Settings.FacebookShareCheck = false;
        }

        /// <summary>
        /// Facebook refused the token, so the session is revoked.
        /// </summary>
        protected void HandleOAuthException(Exception ex, int errorCode)
        {
            BugHandler.Handle(ex, "Facebook OAuth error " + errorCode, true);
            RevokeAuth();
        }

        /// <summary>
        /// Being offline is expected and not reported.
        /// </summary>
        protected void HandleFacebookException(Exception ex)
        {
            if (IsOfflineException(ex)) return;
            if (IsOAuthException(ex))
            {
                // Passes 0 as the error code, so the log reads "Facebook OAuth error 0".
                HandleOAuthException(ex, 0);
                return;
            }

            BugHandler.Handle(ex, "Facebook", true);
        }

        protected bool PostContainsDorsaTia(string message)
        {
            return !string.IsNullOrEmpty(message) && message.IndexOf("DorsaTia", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
