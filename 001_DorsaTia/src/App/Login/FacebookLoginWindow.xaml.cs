/*
 * Runs a Facebook sign-in inside an embedded browser and keeps the access token it returns. Once
 * the window loads, it expires the stored cookies for facebook.com, attaches the browser handlers
 * and navigates to a login URL built from the app id and permissions. SilentNavigating and
 * SilentNavigated watch each redirect, and a successful OAuth callback stores the token and closes
 * the window. Escape or a particular pair of window messages also close it, and in those cases the
 * token stays null.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Facebook;

namespace App.Login
{
    public sealed partial class FacebookLoginWindow : Window
    {
        #region Fields (2) 

        /// <summary>
        /// Holds the previous message id seen by TrackWindowsMessage, so that it can test two
        /// consecutive messages.
        /// </summary>
        private int _previous;
        /// <summary>
        /// Stays null until SilentNavigated parses a successful callback, and callers read it
        /// through GetAccessToken after the window closes.
        /// </summary>
        string _token;

        #endregion Fields 

        #region Constructors (1) 

        public FacebookLoginWindow(string appId, string extendedPermissions)
        {
            InitializeComponent();
            StatusText.Text = "Connexion à Facebook...";
            Loaded += (sender, e) =>
            {
                // Cookies are expired before the first request, and the handlers are attached
                // before Navigate so that the first page's events are seen.
                ExpireIECookies();
                Browser.MessageHook += TrackWindowsMessage;
                Browser.Navigating += SilentNavigating;
                Browser.Navigated += SilentNavigated;
                var uri = GetFacebookLoginUrl(appId, extendedPermissions);
                Browser.Navigate(uri);
            };
        }

        #endregion Constructors 

        #region Access Token (2) 

        public string GetAccessToken()
        {
            return _token;
        }

        public void SetAccessToken(string value)
        {
            _token = value;
        }

        #endregion Access Token 

        #region Methods (6) 

        // Private Methods (5) 

        private static Uri GetFacebookLoginUrl(string appId, string extendedPermissions)
        {
            // The token response type asks Facebook to put the token in the redirect URL, and the
            // popup display asks for the compact login page.
            dynamic parameters = new System.Dynamic.ExpandoObject();
            parameters.client_id = appId;
            parameters.redirect_uri = "https://www.facebook.com/connect/login_success.html";
            parameters.response_type = "token";
            parameters.display = "popup";

            // add the 'scope' only if we have extendedPermissions.
            if (!string.IsNullOrWhiteSpace(extendedPermissions))
                // A comma-delimited list of permissions
                parameters.scope = extendedPermissions;

            var fb = new FacebookClient();
            return fb.GetLoginUrl(parameters);
        }

        private static void SilentNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only the fixed redirect page matches here, so every other page of the login flow
            // loads normally.
            if (e.Uri.LocalPath != "/connect/login_success.html")
                return;
            MessageBox.Show("Vous n'avez pas autorisé cette application et elle ne fonctionnera donc pas.","Connexion Facebook", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // Setting Cancel stops the browser from loading the redirect page.
            e.Cancel = true;
        }

        private async void SilentNavigated(object sender, NavigationEventArgs e)
        {
            FacebookOAuthResult result;

            // URLs that are not OAuth callbacks are ignored.
            if (!new FacebookClient().TryParseOAuthCallbackUrl(e.Uri, out result))
                return;
            if (result.IsSuccess)
            {
                SetAccessToken(result.AccessToken);
                StatusText.Text = "Connexion réussie! Vérification des données...";
                // The pause keeps the success text visible for one second before the window
                // closes.
                await Task.Delay(1000);
                Close();
            }
            else
                StatusText.Text = String.Format("Échec de la connexion: {0}\nRaison:{1}", result.ErrorReason,result.ErrorDescription);
        }

        private IntPtr TrackWindowsMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Closes when message 0x0085 arrives directly after 0x0083. The handled flag stays
            // false, so the browser still processes every message.
            if (_previous == 0x0083 && msg == 0x0085)
                Close();
            _previous = msg;
            return IntPtr.Zero;
        }

        private static void ExpireIECookies()
        {
            var now = DateTime.UtcNow;
            const string cookieExpiredUtcTimePattern = "ddd, dd-MMM-yyyy HH:mm:ss UTC";
            const string cookieValuePattern = "expires={0}";

            var backThen = now.AddDays(-1);
            // The invariant culture keeps the English day and month names that the cookie date
            // pattern expects, whatever the user's locale.
            var s = string.Format(cookieValuePattern, backThen.ToString(cookieExpiredUtcTimePattern, CultureInfo.InvariantCulture));
            Application.SetCookie(new Uri("https://www.facebook.com"), s);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // While Alt is held, WPF reports Key.System, so the real key is read from SystemKey.
            var key = (e.Key == Key.System ? e.SystemKey : e.Key);

            if (key == Key.Escape)
                Close();
        }

        #endregion Methods 
    }
}
