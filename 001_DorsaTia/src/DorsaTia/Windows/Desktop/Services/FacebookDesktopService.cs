/*
 * Talks to the Facebook Graph API through FacebookClient to confirm an access token, check whether
 * the user likes one page or has posted a matching message, post to the wall, and read the user's
 * likes and posts. Every network call first goes through Authenticated, which may test the token
 * saved in Settings. Three cached flags record successful checks, so each test reaches the network
 * only until it succeeds or RevokeAuth clears them. When a request fails with a non-OAuth
 * exception, a test falls back to the result stored in Settings if its check time is within
 * MaxOfflineDays.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using App;
using DorsaTia.Core.Services;
using Facebook;
using JanZeman.Com.System;
using System.Linq;

namespace DorsaTia.Windows.Desktop.Services
{
	public class FacebookDesktopService
		:
			FacebookServiceBase,
			IFacebookService
	{
		/// <summary>
		/// Days a stored result stays accepted while offline, e.g. a check 10 days ago passes and
		/// one 15 days ago fails.
		/// </summary>
		private const int MaxOfflineDays = 14;
		private const string PostLinkTitle = "Clipà.Vu Clipboard";
		private const string PostLinkCaption = "Smart multi-platform clipboard manager";
		private const string PostLink = "http://clipboard-manager.example";
		private const string PostPicture = "http://clipboard-manager.example/Images/DorsaTiaLogo_150x150.png";
		/// <summary>
		/// Once true, the matching test returns at once without a request.
		/// </summary>
		private bool accessTestSucceeded;
		private bool likeTestSucceeded;
		private bool shareTestSucceeded;

		public bool IsRelaxed
		{
			// Stops at the first true check, so later checks, which may reach the network, are
			// skipped.
			get { return Authenticated || LikedUs || SharedAboutUs; }
		}

		#region FacebookServiceBase members
		protected override bool IsOfflineException(Exception ex)
		{
			// Lets the base class classify a wrapped web failure as offline rather than as an auth
			// error.
			return ex is WebExceptionWrapper;
		}

		protected override bool IsOAuthException(Exception ex)
		{
			return ex is FacebookOAuthException;
		}
		#endregion

		#region IFacebookService members
		public bool Authenticated
		{
			get
			{
				// Checks in cheapest order: the cached flag, then a token already held in memory,
				// then a network test of the token saved in Settings.
				if(accessTestSucceeded)
				{
					return true;
				}
				if (!string.IsNullOrEmpty(AccessToken))
				{
					return true;
				}
				return TestAccess(Settings.FacebookAccessToken);
			}
		}

		public bool LikedUs
		{
			get { return TestLikedUs(); }
		}

		public bool SharedAboutUs
		{
			get { return TestSharedAboutUs(); }
		}

		public void Auth()
		{
			if (Authenticated) { return; }

			// The token is read after the modal window closes, and it is saved to Settings with
			// the user name only when TestAccess accepts it.
			var dialog = new FacebookLoginWindow(ApiKey, "https://www.facebook.com/connect/login_success.html");
			dialog.ShowDialog();
			if (!TestAccess(dialog.GetAccessToken())) { return; }

			Settings.FacebookAccessToken = AccessToken;
			Settings.FacebookName = UserName;
		}
		
		public override void RevokeAuth()
		{
			base.RevokeAuth();
			// Resets every cached flag so the next property read runs its test again.
			accessTestSucceeded =
			likeTestSucceeded =
			shareTestSucceeded = false;
		}

		public bool PostToWall(string postMessage, string postLinkDescription)
		{
			if (!Authenticated) { return false; }

			try
			{
				var client = new FacebookClient(AccessToken);
				// The dynamic ExpandoObject supplies the post fields: the caller's message and
				// description plus a fixed link card.
				dynamic parameters = new ExpandoObject();
				parameters.message = postMessage;
				parameters.name = PostLinkTitle;
				parameters.caption = PostLinkCaption;
				parameters.description = postLinkDescription;
				parameters.link = PostLink;
				parameters.picture = PostPicture;
				client.Post("me/feed", parameters);
				return true;
			}
			catch (FacebookOAuthException ex)
			{
				// OAuth failures pass on their error code; every failure returns false instead of
				// throwing.
				HandleOAuthException(ex, ex.ErrorCode);
				return false;
			}
			catch (Exception ex)
			{
				HandleFacebookException(ex);
				return false;
			}
		}

		public override List<Like> GetLikes()
		{
			var result = new List<Like>();
			if (!Authenticated) { return result; }

			try
			{
				var client = new FacebookClient(AccessToken);
				var data = client.Get("me/likes");
				if (data == null) { return result; }

				foreach (var item in data.data)
				{
					// The dynamic reply may lack fields, so entries without an id or name are
					// skipped.
					if (item.id == null || item.name == null) { continue; }

					result.Add(new Like
						{
							Id = item.id,
							Name = item.name
						});
				}
			}
			catch (FacebookOAuthException ex)
			{
				HandleOAuthException(ex, ex.ErrorCode);
			}
			catch (Exception ex)
			{
				HandleFacebookException(ex);
			}
			return result;
		}

		public override List<Post> GetPosts()
		{
			var result = new List<Post>();
			if (!Authenticated) { return result; }

			try
			{
				var client = new FacebookClient(AccessToken);
				dynamic param = new ExpandoObject();
				// The window starts at local midnight 90 days ago, sent as a Unix timestamp.
				param.since = DateTime.Now.Date.Add(new TimeSpan(-90, 0, 0, 0)).ToUnixTimestamp();
				// i from 0 to 100 gives at most 101 requests at offsets 0 to 1000; a missing or
				// empty page ends the loop early, and on an exception the posts gathered so far
				// are returned.
				for (var i = 0; i <= 100; i++)
				{
					param.offset = i * 10;
					param.limit = 10;
					var data = client.Get("/me/posts", param);
					if (data == null || data.data == null) { break; }
					if (data.data.Count < 1) { break; }

					foreach (var item in data.data)
					{
						if (item.id == null || item.message == null) { continue; }

						result.Add(new Post
						{
							Id = item.id,
							Message = item.message
						});
					}
				}
			}
			catch (FacebookOAuthException ex)
			{
				HandleOAuthException(ex, ex.ErrorCode);
			}
			catch (Exception ex)
			{
				HandleFacebookException(ex);
			}
			return result;
		}

		private bool TestAccess(string accessToken)
		{
			// An empty token fails without a request.
			if(string.IsNullOrEmpty(accessToken)) { return false; }
			if(accessTestSucceeded) { return true; }

			try
			{
				var client = new FacebookClient(accessToken);
				var data = client.Get("me");
				var me = new Me
					{
						Id = data.id,
						Name = data.name
					};
				// The token and name are adopted only if the reply forms a valid Me.
				accessTestSucceeded = me.IsValid;
				if (accessTestSucceeded)
				{
					AccessToken = accessToken;
					UserName = me.Name;
				}
			}
			catch (FacebookOAuthException ex)
			{
				HandleOAuthException(ex, ex.ErrorCode);
			}
			catch (Exception ex)
			{
				HandleFacebookException(ex);
				// Offline fallback, e.g. a last check 3 days ago accepts the token with the saved
				// name; an OAuth exception gets no fallback.
				var timeSpan = DateTime.UtcNow - Settings.FacebookAccessTokenCheckTime;
				accessTestSucceeded = timeSpan.TotalDays <= MaxOfflineDays;
				if(accessTestSucceeded)
				{
					UserName = Settings.FacebookName;
					AccessToken = accessToken;
				}
			}
			return accessTestSucceeded;
		}

		private bool TestLikedUs()
		{
			if (!Authenticated) { return false; }
			if(likeTestSucceeded) { return true; }

			try
			{
				var client = new FacebookClient(AccessToken);
				// Any returned entry whose name contains the expected text sets both the flag and
				// the saved setting.
				var data = client.Get("me/likes/237308242961198");
				if(data != null)
				{
					foreach (var product in data.data)
					{
						var like = new Like
							{
								Id = product.id,
								Name = product.name
							};
						if (string.IsNullOrEmpty(like.Name)) { continue; }
						if (!like.Name.Contains("DorsaTia")) { continue; }

						Settings.FacebookLikeCheck = likeTestSucceeded = true;
					}
					// A reply with no match saves false, so a later offline fallback rejects it.
					if(!likeTestSucceeded)
					{
						Settings.FacebookLikeCheck = false;
					}
				}
			}
			catch (FacebookOAuthException ex)
			{
				HandleOAuthException(ex, ex.ErrorCode);
			}
			catch (Exception ex)
			{
				HandleFacebookException(ex);
				var timeSpan = DateTime.UtcNow - Settings.FacebookLikeCheckTime;
				// Accepted offline only if the last online result was true and is no older than
				// MaxOfflineDays.
				likeTestSucceeded = Settings.FacebookLikeCheck && timeSpan.TotalDays <= MaxOfflineDays;
			}
			return likeTestSucceeded;
		}

		private bool TestSharedAboutUs()
		{
			if (!Authenticated) { return false; }
			if(shareTestSucceeded) { return true; }

			try
			{
				var client = new FacebookClient(AccessToken);
				dynamic param = new ExpandoObject();
				// Scans the last 365 days of posts in pages of 10.
				param.since = DateTime.Now.Date.Add(new TimeSpan(-365, 0, 0, 0)).ToUnixTimestamp();
				param.limit = 10;
				var offset = 0;
				int count;
				do
				{
					count = 0;
					param.offset = offset;
					var data = client.Get("/me/posts", param);
					if (data == null || data.data == null) { break; }
					if (data.data.Count < 1) { break; }

					foreach (var item in data.data)
					{
						// count reaches 10 only on a full page with no match; a shorter page means
						// the end of the posts and ends the loop.
						count++;
						var post = new Post
							{
								Id = item.id,
								Message = item.message
							};

						if(PostContainsDorsaTia(post.Message))
						{
							Settings.FacebookShareCheck = shareTestSucceeded = true;
							break;
						}
					}
					offset += 10;
				}
				while (!shareTestSucceeded && count == 10);
				// A full scan with no match saves false.
				if(!shareTestSucceeded)
				{
					Settings.FacebookShareCheck = false;
				}
			}
			catch (FacebookOAuthException ex)
			{
				HandleOAuthException(ex, ex.ErrorCode);
			}
			catch (Exception ex)
			{
				HandleFacebookException(ex);
				var timeSpan = DateTime.UtcNow - Settings.FacebookShareCheckTime;
				// Same offline rule as the like test, using the share check time.
				shareTestSucceeded = Settings.FacebookShareCheck && timeSpan.TotalDays <= MaxOfflineDays;
			}
			return shareTestSucceeded;
		}
		#endregion
	}
}
