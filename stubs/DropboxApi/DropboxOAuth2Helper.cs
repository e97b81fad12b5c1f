// Stand-in for Dropbox.Api (not served here): builds the OAuth 2 authorize address and reads the token redirect, both locally.
using System;
using Stubs;

namespace Dropbox.Api
{
    public enum OAuthResponseType
    {
        Code,
        Token
    }

    public sealed class OAuth2Response
    {
        public string AccessToken { get; set; }

        public string Uid { get; set; }

        public string State { get; set; }
    }

    public static class DropboxOAuth2Helper
    {
        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri = null, string state = null, bool forceReapprove = false, bool disableSignup = false)
        {
            var query = "response_type=" + (oauthResponseType == OAuthResponseType.Token ? "token" : "code")
                + "&client_id=" + Uri.EscapeDataString(clientId);
            if (redirectUri != null)
                query += "&redirect_uri=" + Uri.EscapeDataString(redirectUri);
            if (state != null)
                query += "&state=" + Uri.EscapeDataString(state);
            if (forceReapprove)
                query += "&force_reapprove=true";
            if (disableSignup)
                query += "&disable_signup=true";
            return new Uri("https://www.dropbox.com/oauth2/authorize?" + query);
        }

        /// <summary>Reads access_token, uid and state from the fragment; throws ArgumentException when there is no token.</summary>
        public static OAuth2Response ParseTokenFragment(Uri redirectedUri)
        {
            var values = UrlParameters.Parse(redirectedUri.Fragment);
            string accessToken, uid, state;
            if (!values.TryGetValue("access_token", out accessToken))
                throw new ArgumentException("The address holds no access token in its fragment.", nameof(redirectedUri));
            values.TryGetValue("uid", out uid);
            values.TryGetValue("state", out state);
            return new OAuth2Response { AccessToken = accessToken, Uid = uid, State = state };
        }
    }
}
