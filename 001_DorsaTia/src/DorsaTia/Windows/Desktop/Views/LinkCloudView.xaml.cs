/*
 * Dialog window that also acts as the cloud-service authenticator and registers itself with
 * MvvmCross when it is constructed. When a service asks for authorization, a Dropbox service gets
 * a modal login window and the access token that window returns. Any other service gets null, and
 * both response handlers do nothing.
 */
using System.Windows;
using App;
using DorsaTia.Core.ViewModels;
using MvvmCross.Platform;
using DorsaTia.Core.Services;
using DorsaTia.Shared.Services;

namespace DorsaTia.Windows.Desktop.Views
{
    public partial class LinkCloudView : DialogWindow, ICloudServiceAuthenticator
    {
        private ICloudService requestingCloudService;

        public LinkCloudView()
        {
            // Registration happens before InitializeComponent, so lookups for the authenticator
            // get this window instance.
            Mvx.RegisterSingleton<ICloudServiceAuthenticator>(this);
            InitializeComponent();
        }

        public new LinkCloudViewModel ViewModel
        {
            get { return (LinkCloudViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public string RequestAuth(ICloudService cloudService)
        {
            // The requesting service is stored even when no token is produced.
            requestingCloudService = cloudService;

            if (requestingCloudService is DropboxUniversalService)
            {
                DropboxLoginWindow dropboxLoginWindow = new DropboxLoginWindow(DropboxServiceBase.AppKey);

                // ShowDialog blocks until the login window closes, so the token is read only after
                // the user finishes there.
                dropboxLoginWindow.ShowDialog();
                return dropboxLoginWindow.GetAccessToken();
            }

            // Any other service type, and a null service, fall through to here.
            return null;
        }

        public void HandleAuthResponse(ICloudService cloudService)
        {
        }

        public void HandleAuthResponseUrl(ICloudService cloudService, string url)
        {
        }

    }
}
