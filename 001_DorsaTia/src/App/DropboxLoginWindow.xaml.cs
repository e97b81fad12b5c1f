/*
 * Runs a Dropbox OAuth 2 token sign-in in a WPF window and keeps the resulting access token for
 * the caller to read through GetAccessToken. When the window loads, an embedded browser opens the
 * authorize page, and redirects to the fixed redirect prefix are caught and parsed. The user can
 * instead open the system browser, and the token URL then arrives through the clipboard or the
 * Submit button. Every path ends in ParseTokenAsync, which accepts a result only when its state
 * equals the GUID from the latest BuildAuthorizeUri call. The _isBrowserLaunched flag decides
 * whether clipboard changes are read and which status text shows messages.
 */
namespace App
{
    #region Using Directives

    using DorsaTia.Logic.Engine;
    using DorsaTia.Core.Services;
    using DorsaTia.UI.Common;
    using Dropbox.Api;
    using MvvmCross.Platform;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Navigation;
    using Key = System.Windows.Input.Key;

    #endregion

    public sealed partial class DropboxLoginWindow : Window
    {
        #region Fields

        /// <summary>
        /// Any navigation whose URI starts with this prefix, ignoring case, is treated as the OAuth
        /// response.
        /// </summary>
        private const string RedirectUri = "https://auth.example/dropbox";

        private readonly string _appKey;

        private bool _isBrowserLaunched;

        /// <summary>
        /// CSRF state sent with the latest authorize URI; it is replaced on every BuildAuthorizeUri
        /// call, so only the newest request's response can pass the check.
        /// </summary>
        private string _authGuid;

        /// <summary>
        /// Stays null until a matching response is parsed or SetAccessToken is called.
        /// </summary>
        private string _token;

        #endregion

        #region Constructors

        public DropboxLoginWindow(string appKey)
        {
            this.InitializeComponent();

            this._appKey = appKey;

            // The handler is detached when the window closes, so the service keeps no reference to
            // a closed window.
            var clipboardService = Mvx.Resolve<IClipboardService>();
            clipboardService.ClipboardContentChanged += this.ClipboardContentChanged;
            this.Closed += (sender, e) => clipboardService.ClipboardContentChanged -= this.ClipboardContentChanged;

            this.Loaded += this.OnLoaded;
        }

        #endregion

        #region Public Methods

        public string GetAccessToken()
        {
            return this._token;
        }

        public void SetAccessToken(string token)
        {
            this._token = token;
        }

        #endregion

        #region Event Handlers

        private async void ClipboardContentChanged(
            object sender,
            ClipboardContentChangedEventArgs e)
        {
            // Clipboard text is ignored until the user has chosen the external browser.
            if (this._isBrowserLaunched)
            {
                var clipboardContent = e.Clip.Content.ToString();

                // The first pass checks the text without showing anything, so unrelated clipboard
                // text produces no error. Only a matching URL fills the input and restores the
                // window, and it is then parsed again with results shown, which stores the token
                // and closes the window.
                if (await this.ParseTokenAsync(clipboardContent, false))
                {
                    this.TokenInput.Text = clipboardContent;
                    this.ActiveStatusText.Text = "Connection Established";
                    this.WindowState = WindowState.Normal;

                    await this.ParseTokenAsync(this.TokenInput.Text, true);
                }
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // Alt+Escape also closes the window.
            if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.Escape)
            {
                this.Close();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.AuthBrowser.Navigating += this.OnWebBrowserNavigating;
            this.AuthBrowser.Navigated += this.OnWebBrowserNavigated;

            // Creates a fresh state GUID for the embedded browser's request.
            var oauthUri = this.BuildAuthorizeUri();

            this.InitialStatusText.Text = "Resolving Partners...";
            this.AuthBrowser.Navigate(oauthUri);
        }

        private void OnConnectEstablishClicked(object sender, RoutedEventArgs e)
        {
            // Set first so that later messages go to ActiveStatusText and clipboard watching
            // starts; the new URI also replaces the state, so the embedded browser's earlier
            // request can no longer match.
            this._isBrowserLaunched = true;
            var oauthUri = this.BuildAuthorizeUri();

            // Expands the third grid row from 0 to 500 pixels over 500 ms, then opens the system
            // browser and, after a pause, minimizes this window so the user can sign in there.
            this.AnimateGridRow(this.RootGrid.RowDefinitions[2], true, 500, 500, async () =>
            {
                this.ChangeSpecialMessage("Waiting for the browser...");
                Mvx.Resolve<IBrowsingService>().TryToOpenUrl(oauthUri.ToString(), null, null);
                await Task.Delay(2777);
                this.WindowState = WindowState.Minimized;
                this.ChangeSpecialMessage(string.Empty);
            });
        }

        private async void OnSubmitClicked(object sender, RoutedEventArgs e)
        {
            await this.ParseTokenAsync(this.TokenInput.Text, true);
        }

        private async void OnWebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            var uri = e.Uri.ToString();

            // The blank page is the one OnWebBrowserNavigating loads after an intercepted
            // redirect; it holds no token, and the message shown for that redirect stays.
            if (!uri.StartsWith("about:blank", StringComparison.OrdinalIgnoreCase))
            {
                this.ChangeSpecialMessage(string.Empty);
            }

            if (uri.StartsWith(
                    RedirectUri,
                    StringComparison.OrdinalIgnoreCase))
            {
                await this.ParseTokenAsync(uri, showResult: true);
            }
        }

        private async void OnWebBrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            var originaluri = e.Uri.ToString();

            // Cancelling keeps the embedded browser from requesting the redirect address;
            // about:blank loads instead, and the captured URI is parsed directly.
            if (originaluri.StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;

                this.AuthBrowser.Navigate("about:blank");

                // Fake navigation because we cancel the first one
                await this.ParseTokenAsync(originaluri, showResult: true);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true only when the URI parses as a token fragment and its state equals
        /// _authGuid; parse failures such as a malformed URI are caught and give false. With
        /// showResult false, nothing is stored or shown, which lets callers test input first.
        /// </summary>
        private async Task<bool> ParseTokenAsync(string uri, bool showResult)
        {
            var authSucceeded = false;

            try
            {
                var result = DropboxOAuth2Helper.ParseTokenFragment(new Uri(uri));

                // Sanity check that the CSRF token we gave for this specific request is still the same
                authSucceeded = result.State == this._authGuid;

                if (showResult)
                {
                    if (authSucceeded)
                    {
                        // The token is stored before the delay and Close, so a caller reading
                        // GetAccessToken after the window closes gets it.
                        this.SetAccessToken(result.AccessToken);
                        this.Uid = result.Uid;
                        this.ChangeSpecialMessage("I'll be right back...");

                        await Task.Delay(777);
                        this.Close();
                    }
                    else
                    {
                        // This scenario should only happen if there some Javascript/Cross-site request forgery going on
                        // and the OAuth 2 state/nonce isn't passed around
                        this.ChangeSpecialMessage("There was an error while attempting to authenticate. Please contact support.");
                    }
                }
            }
            catch (Exception ex)
            {
                if (showResult)
                {
                    this.ChangeSpecialMessage(string.Format("Error calling ParseTokenFragment: {0}", ex.Message));
                }
            }

            return authSucceeded;
        }

        /// <summary>
        /// expand sets the direction: with expand true and finalHeight 500 the row goes from 0 to
        /// 500 pixels, and with false from 500 to 0.
        /// </summary>
        private void AnimateGridRow(
            RowDefinition gridRow,
            bool expand,
            int finalHeight,
            int milliseconds,
            Action onCompleted)
        {
            var storyboard = new Storyboard { AutoReverse = false };

            var animation = new GridLengthAnimation
                                {
                                    Name = "HeightAnimation",
                                    Duration = new TimeSpan(0, 0, 0, 0, milliseconds),
                                    From = new GridLength(expand ? 0 : finalHeight, GridUnitType.Pixel),
                                    To = new GridLength(expand ? finalHeight : 0, GridUnitType.Pixel)
                                };

            // Set animation target object and properties
            Storyboard.SetTarget(animation, gridRow);
            Storyboard.SetTargetProperty(animation, new PropertyPath(RowDefinition.HeightProperty));

            storyboard.Children.Add(animation);

            storyboard.Completed += (s, e) =>
            {
                // Removing the animation lets the local Height value take effect; otherwise the
                // animated value would keep overriding it.
                gridRow.BeginAnimation(RowDefinition.HeightProperty, null);
                gridRow.Height = new GridLength(finalHeight);
                if (onCompleted != null)
                {
                    onCompleted();
                }
            };

            // Start animation
            this.BeginStoryboard(storyboard);
        }

        private Uri BuildAuthorizeUri()
        {
            // The "N" format writes the GUID as 32 hex digits without hyphens.
            this._authGuid = Guid.NewGuid().ToString("N");
            var oauthUri = DropboxOAuth2Helper.GetAuthorizeUri(
                OAuthResponseType.Token,
                this._appKey,
                RedirectUri,
                this._authGuid);

            return oauthUri;
        }

        /// <summary>
        /// Before the external browser is launched, messages go to the initial status text; after
        /// that, to the active one.
        /// </summary>
        private void ChangeSpecialMessage(string message)
        {
            if (this._isBrowserLaunched)
            {
                this.ActiveStatusText.Text = message;
            }
            else
            {
                this.InitialStatusText.Text = message;
            }
        }

        #endregion
    }
}
