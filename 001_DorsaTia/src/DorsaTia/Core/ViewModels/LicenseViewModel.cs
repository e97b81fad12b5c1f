/*
 * Backs the licence screen. Its buttons open the key-entry and relax-limitations screens, request
 * a trial, check for news or open the purchase page in a browser. Status starts as the licensing
 * service's description when the view model is built, and this class refreshes it only after a
 * trial activation, not after a key is entered in the separate screen. FocusedAction is bindable
 * state that has no effect inside this class.
 */
using DorsaTia.Core.Services;
using DorsaTia.Product;
using MvvmCross.Core.ViewModels;
using CoreResources = DorsaTia.Core.Properties.Resources;

namespace DorsaTia.Core.ViewModels
{
    public class LicenseViewModel : MvxViewModel
    {
        /// <summary>
        /// None is the zero value, so it is the starting FocusedAction.
        /// </summary>
        public enum Actions
        {
            None,
            EnterKey,
            Trial
        }

        private readonly ILicensingService licensingService;
        private readonly INewsService newsService;
        private Actions focusedAction;
        private string status;

        public LicenseViewModel(ILicensingService licensingService, INewsService newsService, IBrowsingService browsingService)
        {
            this.licensingService = licensingService;
            this.newsService = newsService;
            // This sets the field directly rather than Status, so no property-changed notification
            // is raised while the object is built.
            status = licensingService.LicenseStatusDescription;
            EnterKeyCommand = new MvxCommand(() => ShowViewModel<EnterLicenseViewModel>());
            TryCommand = new MvxCommand(ActivateTrial);
            RelaxLimitationsCommand = new MvxCommand(() => ShowViewModel<RelaxLimitationsViewModel>());
            CheckNewsCommand = new MvxCommand(CheckNews);
            BuyDesktopCommand = new MvxCommand(() => browsingService.TryToOpenUrl(ProductInfo.BuyDesktopUrl));
        }

        public string WindowTitle
        {
            get { return CoreResources.License_WindowTitle; }
        }

        /// <summary>
        /// The action whose button has the keyboard focus.
        /// </summary>
        public Actions FocusedAction
        {
            get { return focusedAction; }
            set { SetProperty(ref focusedAction, value); }
        }

        public IMvxCommand EnterKeyCommand { get; private set; }
        public IMvxCommand TryCommand { get; private set; }
        public IMvxCommand RelaxLimitationsCommand { get; private set; }
        public IMvxCommand CheckNewsCommand { get; private set; }
        public IMvxCommand BuyDesktopCommand { get; private set; }

        /// <summary>
        /// The licence status when the screen opens and after the last action.
        /// </summary>
        public string Status
        {
            get { return status; }
            private set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// Asks the licence server for a trial licence, then shows the licence status.
        /// </summary>
        private async void ActivateTrial()
        {
            // Called with no key or e-mail, unlike the call in EnterLicenseViewModel; validation
            // runs after activation so that the description read next reflects the new licence.
            await licensingService.ActivateLicenseAsync();
            await licensingService.ValidateLicenseAsync();
            Status = licensingService.LicenseStatusDescription;
        }

        /// <summary>
        /// Asks for news and shows them when there are some.
        /// </summary>
        private async void CheckNews()
        {
            // The news screen opens only when CheckForNewsAsync returns true; NewsViewModel then
            // reads the title and message from the same news service.
            if (await newsService.CheckForNewsAsync()) ShowViewModel<NewsViewModel>();
        }
    }
}
