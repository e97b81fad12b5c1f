/*
 * Event handlers for the login window. On load, the embedded browser gets navigation handlers and
 * goes to _authorizeUri. The start button switches to login mode, builds a fresh authorize URI and
 * animates a grid row before openBrowser runs. finishAuthorize checks pasted text silently and, if
 * it is valid, shows it with a confirmation and restores the window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DorsaTia.Core;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using Dropbox.Api;
using MvvmCross.Platform;

namespace App.FacebookLogin
{
    public partial class DropboxLoginWindow
    {
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            this.browser.Navigating += wb_Navigating;
            this.browser.Navigated += wb_Navigated;
            this.browser.Navigate(_authorizeUri);
            this.statusLabel.Text = Constants.TestClipboard;
        }

        private void start_Click(object sender, RoutedEventArgs e)
        {
            // This is set before openBrowser runs so that statusText writes to messageLabel.
            this._isLogin = true;
            _authorizeUri = getAuthorizeUri();

            this.updateRows(rootGrid.RowDefinitions[2], true, 500, 500, openBrowser);
        }

        private async Task finishAuthorize(string clipboardContent)
        {
            // Passing false only validates the text; no token is stored and the window is not
            // closed here.
            if (await tryCompleteAuthorization(clipboardContent, false))
            {
                this.tokenInput.Text = clipboardContent;
                messageLabel.Text = Constants.CopyPasteCorrect;
                this.WindowState = WindowState.Normal;
            }
        }
    }
}
