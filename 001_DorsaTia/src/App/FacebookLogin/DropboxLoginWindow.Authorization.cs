/*
 * Handles Escape-to-close and the completion of the Dropbox token-flow redirect. A redirect URL is
 * parsed for its token fragment, and its state is compared with the window's _state. On a match,
 * the access token and uid are kept and the window closes after a short pause. statusText sends
 * messages to messageLabel in login mode and to statusLabel otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Dropbox.Api;

namespace App.FacebookLogin
{
    public partial class DropboxLoginWindow
    {
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // this takes the actual key.
            var key = (e.Key == Key.System ? e.SystemKey : e.Key);

            if (key == Key.Escape)
            {
                this.Close();
            }
        }

        private void statusText(string text)
        {
            if (_isLogin)
                this.messageLabel.Text = text;
            else
                this.statusLabel.Text = text;
        }

        private async Task<bool> tryCompleteAuthorization(string url, bool statusTextSwitchable = true)
        {
            bool isValid = false;

            try
            {
                var result = DropboxOAuth2Helper.ParseTokenFragment(new Uri(url));
                // A state mismatch means the redirect did not come from this window's own
                // authorize request.
                isValid = result.State == _state;

                // With switching off, the call is only a check: nothing is stored or shown, and
                // the window stays open.
                if (!statusTextSwitchable)
                {
                    return isValid;
                }

                if (isValid)
                {
                    _token = result.AccessToken;
                    this.Uid = result.Uid;
                    this.statusText("Login Succeed.\n\nThe login is successfully completed.\n\nClick Aha button to confirm and close.");
                    // The pause keeps the success message visible for a moment before closing.
                    await Task.Delay(777);
                    Close();
                }
                else
                {
                    this.statusText("Error\n\nVerification code doesn't matched.\n\nPlease try to authorize again, if you are in single user mode.");
                }
            }
            catch (Exception e)
            {
                // A malformed URL or a missing token fragment throws here, and isValid stays
                // false.
                if (statusTextSwitchable)
                    this.statusText(string.Format("Error\n\n{0}", e.Message));
            }

            return isValid;
        }
    }
}
