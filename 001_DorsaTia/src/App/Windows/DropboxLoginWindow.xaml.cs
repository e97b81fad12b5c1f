/*
 * Signs a user in to Dropbox with the OAuth2 token flow and keeps the resulting access token for
 * the caller to read after the window closes. On load an embedded browser opens the authorize
 * page, and its navigation handlers catch the redirect URL. The user can instead launch an
 * external browser, after which a copied redirect URL is picked up from the clipboard, or the URL
 * can be pasted and submitted. Every path ends in ChangeAndAuthorizeAsync, which accepts the token
 * only when the returned state equals the _state stored by the latest BuildAuthorizeUri call.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using MvvmCross.Platform;
using Dropbox.Api;
using DorsaTia.Core.Services;
using DorsaTia.Logic.Engine;
using DorsaTia.UI.Common;

namespace App.Windows
{
    /// <summary>
    ///  Dropbox authentication window
    /// </summary>
    public sealed partial class DropboxLoginWindow : Window
    {
        private readonly string _appKey;
        /// <summary>
        /// Set once the external browser is launched; from then on status messages go to HintText
        /// and clipboard changes are checked.
        /// </summary>
        private bool _isBrowserLaunched;
        /// <summary>
        /// Value sent as the OAuth state and compared with the state in the redirect; each
        /// BuildAuthorizeUri call replaces it, so only the most recently issued authorize URL can
        /// succeed.
        /// </summary>
        private string _state;
        private string _accessToken;

        private static string RedirectUri => StringTable.kr(1770482696);

        private static string AboutBlankUrl => StringTable.kr(1770482756);

        private static string DropboxOAuth2DesiredPath => StringTable.kr(1770482723);

        public DropboxLoginWindow(string key)
        {
            InitializeComponent();
            _appKey = key;
            var clipboardService = Mvx.Resolve<IClipboardService>();
            // Copied text is first checked without logging in, so unrelated clipboard content
            // fails silently; only a URL whose state matches is put in the text box, restores the
            // window from minimised and runs the login.
            ClipboardContentChangedEventHandler onClipboardContentChanged = async (i, e) =>
            {
                if (_isBrowserLaunched)
                {
                    var content = e.Clip.Content.ToString();
                    if (await ChangeAndAuthorizeAsync(content, false))
                    {
                        UrlTextBox.Text = content;
                        HintText.Text = StringTable.kr(1770483006);
                        WindowState = WindowState.Normal;
                        await ChangeAndAuthorizeAsync(UrlTextBox.Text, true);
                    }
                }
            };
            clipboardService.ClipboardContentChanged += onClipboardContentChanged;
            // Detaching on close stops the service's event from calling into, and holding a
            // reference to, a closed window.
            Closed += (i, e) => clipboardService.ClipboardContentChanged -= onClipboardContentChanged;
            Loaded += OnWindowLoaded;
        }

        public string GetAccessToken()
        {
            return _accessToken;
        }

        public void SetAccessToken(string token)
        {
            _accessToken = token;
        }

        private Uri BuildAuthorizeUri()
        {
            _state = Guid.NewGuid().ToString(StringTable.kr(1770482806));
            return DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token, _appKey, RedirectUri, _state, false, false);
        }

        private async void OnBrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            var url = e.Uri.ToString();
            if (url.StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase))
            {
                // Cancelling keeps the embedded browser from loading the redirect address; the
                // token is read from the URL itself, and the browser is sent to a blank page
                // instead.
                e.Cancel = true;
                Browser.Navigate(AboutBlankUrl);
                await ChangeAndAuthorizeAsync(url, true);
            }
        }

        private async void OnBrowserNavigated(object sender, NavigationEventArgs e)
        {
            ChangeStateLabel(string.Empty);
            var url = e.Uri.ToString();
            // Both the redirect address and DropboxOAuth2DesiredPath count as a finished sign-in,
            // and the URL is handed on for parsing.
            if (url.StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase)
                || url.StartsWith(DropboxOAuth2DesiredPath, StringComparison.OrdinalIgnoreCase))
            {
                await ChangeAndAuthorizeAsync(url, true);
            }
        }

        private async void OnSubmitClick(object sender, RoutedEventArgs e)
        {
            await ChangeAndAuthorizeAsync(UrlTextBox.Text, true);
        }

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // With Alt held WPF reports Key.System and puts the real key in SystemKey, so Escape
            // closes the window either way.
            var key = e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key;
            if (key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Parses the token fragment of content and returns whether its state matches _state. With
        /// processLogin false it only checks, and any parse error simply yields false; with it true
        /// a match stores the token and Uid, shows success and closes the window after a short
        /// pause, while a mismatch or error is shown in the status label.
        /// </summary>
        private async Task<bool> ChangeAndAuthorizeAsync(string content, bool processLogin)
        {
            var authorized = false;
            try
            {
                // new Uri throws on text that is not an absolute URI, which lands in the catch
                // below.
                var result = DropboxOAuth2Helper.ParseTokenFragment(new Uri(content));
                authorized = result.State == _state;
                if (!processLogin)
                    return authorized;
                if (authorized)
                {
                    SetAccessToken(result.AccessToken);
                    Uid = result.Uid;
                    ChangeStateLabel(StringTable.kr(1770482899));
                    await Task.Delay(777);
                    Close();
                }
                else
                {
                    ChangeStateLabel(StringTable.kr(1770482921));
                }
            }
            catch (Exception ex)
            {
                if (processLogin)
                {
                    ChangeStateLabel(string.Format(StringTable.kr(1770482919), ex.Message));
                }
            }
            return authorized;
        }

        /// <summary>
        /// Messages go to HintText once the external browser is in use and to StatusText before
        /// that.
        /// </summary>
        private void ChangeStateLabel(string message)
        {
            if (_isBrowserLaunched)
            {
                HintText.Text = message;
                return;
            }
            StatusText.Text = message;
        }

        /// <summary>
        /// Animates a grid row between zero and fullHeight pixels; for example show true with
        /// fullHeight 500 and milliseconds 500 grows the row from 0 to 500 pixels over half a
        /// second, then runs andThen.
        /// </summary>
        private void AnimateRowHeight(RowDefinition host, bool show, int fullHeight, int milliseconds, Action andThen)
        {
            var storyboard = new Storyboard { AutoReverse = false };
            var animation = new GridLengthAnimation
            {
                Name = StringTable.kr(1770482798),
                Duration = new TimeSpan(0, 0, 0, 0, milliseconds),
                From = new GridLength(show ? 0 : fullHeight, GridUnitType.Pixel),
                To = new GridLength(show ? fullHeight : 0, GridUnitType.Pixel)
            };
            Storyboard.SetTarget(animation, host);
            Storyboard.SetTargetProperty(animation, new PropertyPath(RowDefinition.HeightProperty));
            storyboard.Children.Add(animation);
            storyboard.Completed += (a, e) =>
            {
                // Removing the animation releases its hold on Height; otherwise the local value
                // set next would stay hidden behind the animation's final value.
                host.BeginAnimation(RowDefinition.HeightProperty, null);
                host.Height = new GridLength(fullHeight);
                andThen?.Invoke();
            };
            BeginStoryboard(storyboard);
        }

        private void OnLaunchBrowserClick(object sender, RoutedEventArgs e)
        {
            _isBrowserLaunched = true;
            // A fresh state is issued here, so a redirect carrying the state from the embedded
            // browser's earlier authorize URL no longer matches.
            var authorizeUri = BuildAuthorizeUri();
            // Row 2 is opened to 500 pixels before the external browser starts.
            AnimateRowHeight(LayoutGrid.RowDefinitions[2], true, 500, 500, async () => await LaunchBrowserAsync(authorizeUri));
        }

        private async Task LaunchBrowserAsync(Uri authorizeUri)
        {
            ChangeStateLabel(StringTable.kr(1770483046));
            Mvx.Resolve<IBrowsingService>().TryToOpenUrl(authorizeUri.ToString(), null, null);
            // After the pause the window is minimised so the user works in the external browser;
            // the clipboard handler restores it when a matching URL is copied.
            await Task.Delay(2777);
            WindowState = WindowState.Minimized;
            ChangeStateLabel(string.Empty);
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            Browser.Navigating += OnBrowserNavigating;
            Browser.Navigated += OnBrowserNavigated;
            var uri = BuildAuthorizeUri();
            StatusText.Text = StringTable.kr(1770476490);
            Browser.Navigate(uri);
        }
    }
}
