using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Licensing;
using MvvmCross.Core.ViewModels;
using CoreResources = DorsaTia.Core.Properties.Resources;

namespace DorsaTia.Core.ViewModels
{
    public class EnterLicenseViewModel : MvxViewModel
    {
        private readonly ILicensingService licensingService;
        private string status;

        public EnterLicenseViewModel(ILicensingService licensingService)
        {
            this.licensingService = licensingService;
            ActivateCommand = new MvxCommand(Activate);
        }

        public string WindowTitle
        {
            get { return CoreResources.EnterLicense_WindowTitle; }
        }

        public string KeyTemplate
        {
            get { return licensingService.KeyTemplate; }
        }

        public string Key { get; set; }
        public string Email { get; set; }

        public IMvxCommand ActivateCommand { get; private set; }

        /// <summary>
        /// The licence status after the last activation.
        /// </summary>
        public string Status
        {
            get { return status; }
            private set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// Activates the entered key and e-mail with the licence server; the dialog closes once the
        /// licence is valid. A key of the wrong format is not sent.
        /// </summary>
        private async void Activate()
        {
            if (!licensingService.HasKeyValidFormat(Key))
            {
                Status = CoreResources.EnterLicense_WrongKeyFormat;
                return;
            }

            await licensingService.ActivateLicenseAsync(false, Key, Email);
            var result = await licensingService.ValidateLicenseAsync();
            Status = licensingService.LicenseStatusDescription;
            if (result.LicenseValidationStatus == LicenseValidationStatus.Valid) Close(this);
        }
    }
}
