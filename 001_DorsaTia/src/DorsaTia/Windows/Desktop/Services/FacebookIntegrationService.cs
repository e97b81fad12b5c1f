#define TRACE

using System;
using System.Collections.Generic;
using System.Dynamic;
using App.Login;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Services;
using Facebook;
using JanZeman.Com.Generic.System;

namespace DorsaTia.Windows.Desktop.Services
{
    // http://developers.facebook.com/docs/reference/dialogs/feed/
    public class FacebookIntegrationService : FacebookIntegrationBase, IFacebookIntegrationService
    {
        #region * Properties *

        private bool accessTestSucceeded;
        private bool likeTestSucceeded;
        private bool shareTestSucceeded;

        private const int MaxOfflineDays = 14;

        public bool IsRelaxed
        {
            get { return AuthAlreadyDone && LikeAlreadyDone && ShareAlreadyDone; }
        }

        public bool AuthAlreadyDone
        {
            get
            {
                // Ensure current token is set
                AccessToken = Settings.FacebookAccessToken;
                return TestAccess(Settings.FacebookAccessToken);
            }
        }

        public bool LikeAlreadyDone
        {
            get
            {
                return TestLike();
            }
        }

        public bool ShareAlreadyDone
        {
            get
            {
                return TestShare();
            }
        }

        #endregion

        #region * Privates *

        private const string FacebookAppId = "YOUR_FACEBOOK_APP_ID";
        private const string FacebookAppSecret = "YOUR_FACEBOOK_APP_SECRET";

        private const string PostLinkTitle = "Clipà.Vu Clipboard";
        private const string PostLinkCaption = "Smart multi-platform clipboard manager";
        private const string PostLink = "http://clipboard.example";
        private const string PostPicture = "http://clipboard.example/Images/Logo_150x150.png";

        #endregion

        #region * IFacebookIntegrationService implementation *

        public void Auth()
        {
            // Check & set credentials
            if (AuthAlreadyDone)
            {
                // Nothing to do
                return;
            }

            // Auth with permissions to like and post
            FacebookAuthView authView = new FacebookAuthView(FacebookAppId, FacebookAppSecret);
            authView.ShowDialog();

            AccessToken = authView.GetAccessToken();
            if (!TestAccess(AccessToken))
            {
                return;
            }

            // Save it
            Settings.FacebookAccessToken = AccessToken;
            Settings.FacebookName = UserName;
        }

        public void RevokeAuth()
        {
            likeTestSucceeded = accessTestSucceeded = shareTestSucceeded = false;

            Settings.FacebookAccessToken = AccessToken = String.Empty;
            Settings.FacebookName = UserName = String.Empty;
        }

        public bool PostToWall(string postMessage, string postLinkDescription)
        {
            if (String.IsNullOrEmpty(AccessToken))
            {
                return false;
            }

            dynamic parameters;

            try
            {
                FacebookClient client = new FacebookClient(AccessToken);

                parameters = new ExpandoObject();
                parameters.message = postMessage;
                parameters.picture = PostPicture;
                parameters.caption = PostLinkCaption;
                parameters.name = PostLinkTitle;
                parameters.description = postLinkDescription;
                parameters.link = PostLink;

                client.Post(MeConnectionName.Feed, parameters);
            }
            catch (FacebookOAuthException foa)
            {
                if (foa.ErrorCode != 200)
                {
                    return false;
                }

                UserInteraction.AlertAsync(
                    Translations.FacebookAuthMissingPostPermissionMessage,
                    Translations.FacebookAuthProblemTitle,
                    "facebook-permission");

                // Forget current access token
                RevokeAuth();
                return false;
            }
            catch (Exception ex)
            {
                // Report only unexpected errors, ignore offline problems
                if (!(ex is WebExceptionWrapper))
                {
#if TRACE
                        BugHandler.Report(ex);
#endif
                }

                return false;
            }

            return true;
        }

        string IFacebookIntegrationService.UserName
        {
            get { return base.UserName; }
        }

        bool IFacebookIntegrationService.PostContainsDorsaTia(string postMessage)
        {
            return base.PostContainsDorsaTia(postMessage);
        }

        List<string> IFacebookIntegrationService.GetHints()
        {
            return base.GetHints();
        }

        #endregion

        #region * External access *

        // http://developers.facebook.com/docs/reference/api/
        private bool TestAccess(string accessToken)
        {
            if (String.IsNullOrEmpty(accessToken))
            {
                return false;
            }

            if (accessTestSucceeded)
            {
                return true;
            }


            Me me;

            FacebookClient client = new FacebookClient(accessToken);
            try
            {
                dynamic result = client.Get(UserConnectionString);
                me = new Me
                {
                    Id = result.id,
                    Name = result.name
                };

                accessTestSucceeded = me.IsValid;
                if (accessTestSucceeded)
                {
                    UserName = me.Name;
                }
            }
            catch (FacebookApiException)
            {
                // Forget current access token
                RevokeAuth();
            }
            catch (Exception ex)
            {
                // Report only unexpected errors, ignore offline problems
                if (!(ex is WebExceptionWrapper))
                {
#if TRACE
                    BugHandler.Report(ex);
#endif
                }

                // Allow access to be test successful when offline
                TimeSpan offline = DateTime.UtcNow - Settings.FacebookAccessTokenCheckTime;

                accessTestSucceeded = offline.TotalDays <= MaxOfflineDays;
                if (accessTestSucceeded)
                {
                    UserName = Settings.FacebookName;
                }
            }

            return accessTestSucceeded;
        }

        private bool TestLike()
        {
            if (String.IsNullOrEmpty(AccessToken))
            {
                return false;
            }

            if (likeTestSucceeded)
            {
                return true;
            }


            Like like;

            FacebookClient client = new FacebookClient(AccessToken);
            try
            {
                dynamic result = client.Get(UserLikesConnectionName);
                if (result != null)
                {
                    foreach (dynamic item in result.Data)
                    {
                        like = new Like
                        {
                            Id = item.id,
                            Name = item.name
                        };

                        // Check for our page
                        if (!String.IsNullOrEmpty(like.Name) && like.Name.Contains(PostLinkTitle))
                        {
                            Settings.FacebookLikeCheck = likeTestSucceeded = true;
                        }
                    }

                    if (!likeTestSucceeded)
                    {
                        Settings.FacebookLikeCheck = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Report only unexpected errors, ignore offline problems
                if (!(ex is WebExceptionWrapper))
                {
#if TRACE
                    BugHandler.Report(ex);
#endif
                }

                // Allow access to be test successful when offline
                TimeSpan offline = DateTime.UtcNow - Settings.FacebookLikeCheckTime;

                likeTestSucceeded = Settings.FacebookLikeCheck && offline.TotalDays <= MaxOfflineDays;
            }

            return likeTestSucceeded;
        }

        private bool TestShare()
        {
            if (String.IsNullOrEmpty(AccessToken))
            {
                return false;
            }

            if (shareTestSucceeded)
            {
                return true;
            }


            Post post;

            FacebookClient client = new FacebookClient(AccessToken);
            try
            {
                dynamic parameters = new ExpandoObject();

                // Let's not overdo this, scan last 3 months maximum
                parameters.since = (DateTime.Now.Date - new TimeSpan(90, 0, 0, 0)).ToUnixTimestamp(false);

                int unixTimeStamp = 0;

                // Set steps back to 10
                parameters.limit = 10;

                int postCount;
                do
                {
                    postCount = 0;

                    // Get next page
                    parameters.until = unixTimeStamp;

                    dynamic result = client.Get(UserFeedConnectionName, parameters);
                    if (result?.Data == null || result.Data.Count < 1)
                    {
                        break;
                    }

                    foreach (dynamic item in result.Data)
                    {
                        postCount++;
                        post = new Post
                        {
                            Id = item.id,
                            Message = item.message
                        };

                        if (PostContainsDorsaTia(post.Message))
                        {
                            Settings.FacebookShareCheck = shareTestSucceeded = true;
                            break;
                        }
                    }

                    // Get another 10
                    unixTimeStamp += 10;
                }
                // Or 'til we run out
                while (!shareTestSucceeded && postCount == 10);

                if (!shareTestSucceeded)
                {
                    Settings.FacebookShareCheck = false;
                }
            }
            catch (Exception ex)
            {
                // Report only unexpected errors, ignore offline problems
                if (!(ex is WebExceptionWrapper))
                {
#if TRACE
                    BugHandler.Report(ex);
#endif
                }

                // Allow access to be test successful when offline
                TimeSpan offline = DateTime.UtcNow - Settings.FacebookShareCheckTime;

                shareTestSucceeded = Settings.FacebookShareCheck && offline.TotalDays <= MaxOfflineDays;
            }

            return shareTestSucceeded;
        }

        #endregion

        #region * Possible access *

        public override List<Like> GetLikes()
        {
            List<Like> likes = new List<Like>();

            if (String.IsNullOrEmpty(AccessToken))
            {
                return likes;
            }


            Like like;

            FacebookClient client = new FacebookClient(AccessToken);
            try
            {
                dynamic result = client.Get(UserLikesConnectionName);
                if (result != null)
                {
                    foreach (dynamic item in result.data)
                    {
                        if (item.id != null && item.name != null)
                        {
                            like = new Like
                            {
                                Id = item.id,
                                Name = item.name
                            };

                            likes.Add(like);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Report only unexpected errors, ignore offline problems
                if (!(ex is WebExceptionWrapper))
                {
#if TRACE
                    BugHandler.Report(ex);
#endif
                }
            }

            return likes;
        }

        public override List<Post> GetPosts()
        {
            List<Post> posts = new List<Post>();

            if (String.IsNullOrEmpty(AccessToken))
            {
                return posts;
            }


            Post post;

            FacebookClient client = new FacebookClient(AccessToken);
            try
            {
                dynamic parameters = new ExpandoObject();

                // Let's not overdo this, scan last 3 months maximum
                parameters.since = (DateTime.Now.Date - new TimeSpan(90, 0, 0, 0)).ToUnixTimestamp(false);

                int offset = 0;

                // Set steps back to 10
                parameters.limit = 10;

                const int MaxPostCount = 100;
                int pageCount = 0;
                do
                {
                    // Get next page
                    parameters.offset = offset;

                    dynamic result = client.Get(UserFeedConnectionName, parameters);
                    if (result?.data == null || result.data.Count < 1)
                    {
                        break;
                    }

                    foreach (dynamic item in result.data)
                    {
                        if (item.id != null && item.message != null)
                        {
                            post = new Post
                            {
                                Id = item.id,
                                Message = item.message
                            };

                            posts.Add(post);
                        }
                    }

                    // Get another 10
                    offset += 10;
                }
                while (pageCount++ < MaxPostCount);
            }
            catch (Exception ex)
            {
                // Ignore offline issues
                if (!(ex is WebExceptionWrapper))
                {
#if TRACE
                    BugHandler.Report(ex);
#endif
                }
            }

            return posts;
        }

        #endregion
    }
}
