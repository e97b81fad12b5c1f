/*
 * Opens the authorize URL in an external browser through the resolved IBrowsingService, then
 * minimizes the window after about 2.8 seconds and clears the status.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using DorsaTia.Core.Services;
using MvvmCross.Platform;

namespace App.FacebookLogin
{
    public partial class DropboxLoginWindow
    {
        private async void openBrowser()
        {
            statusText("Browser");

            Mvx.Resolve<IBrowsingService>().TryToOpenUrl(_authorizeUri.ToString(), null, null);

            await Task.Delay(2777);
            WindowState = WindowState.Minimized;
            statusText(string.Empty);

        }
    }
}
