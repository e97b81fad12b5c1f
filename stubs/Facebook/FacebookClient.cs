// Stand-in for the Facebook C# SDK (not served here): login URLs and callback parsing are local; every Graph call fails as offline.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Stubs;

namespace Facebook
{
    public class FacebookClient
    {
        public FacebookClient()
        {
        }

        /// <summary>
        /// The token is dropped here, unlike the SDK's client, which keeps it as its AccessToken
        /// and sends it with each Graph call.
        /// </summary>
        public FacebookClient(string accessToken)
        {
        }

        public dynamic Get(string path)
        {
            throw Offline();
        }

        public dynamic Get(string path, object parameters)
        {
            throw Offline();
        }

        public dynamic Post(string path, object parameters)
        {
            throw Offline();
        }

        /// <summary>The OAuth dialog address with the given parameters (a dictionary or an object's properties).</summary>
        public Uri GetLoginUrl(object parameters)
        {
            var values = parameters as IDictionary<string, object>
                ?? parameters.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(parameters));
            var query = string.Join("&", values.Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            return new Uri("https://www.facebook.com/dialog/oauth?" + query);
        }

        /// <summary>True when the address carries an OAuth answer: an access token, a code or an error.</summary>
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult facebookOAuthResult)
        {
            var values = UrlParameters.Parse(url.Query + url.Fragment);
            facebookOAuthResult = values.ContainsKey("access_token") || values.ContainsKey("code") || values.ContainsKey("error")
                ? new FacebookOAuthResult(values)
                : null;
            return facebookOAuthResult != null;
        }

        private static WebExceptionWrapper Offline()
        {
            return new WebExceptionWrapper(new WebException("Facebook cannot be reached: this build has no network client.", WebExceptionStatus.ConnectFailure));
        }
    }

    public sealed class FacebookOAuthResult
    {
        private readonly IDictionary<string, string> values;

        internal FacebookOAuthResult(IDictionary<string, string> values)
        {
            this.values = values;
        }

        public bool IsSuccess
        {
            get { return this.Error == null && (this.AccessToken != null || this.values.ContainsKey("code")); }
        }

        public string AccessToken => this.Value("access_token");

        public string Error => this.Value("error");

        public string ErrorReason => this.Value("error_reason");

        public string ErrorDescription => this.Value("error_description");

        private string Value(string key)
        {
            string value;
            return this.values.TryGetValue(key, out value) ? value : null;
        }
    }

    public class FacebookApiException : Exception
    {
        /// <summary>
        /// Always 0 in this stub, since nothing here sets it; the SDK fills it from the code in the
        /// Graph error response.
        /// </summary>
        public int ErrorCode { get; }
    }

    public class FacebookOAuthException : FacebookApiException
    {
    }

    /// <summary>A network failure; not a FacebookApiException.</summary>
    public class WebExceptionWrapper : Exception
    {
        public WebExceptionWrapper(WebException webException) : base(webException.Message, webException)
        {
        }
    }
}
