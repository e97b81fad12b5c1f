using System.Threading.Tasks;
using DorsaTia.Core.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace DorsaTia.Core.ViewModels
{
    /// <summary>
    /// Links the cloud account, or unlinks it when it is linked. Linking asks the registered
    /// authenticator (the view) for the user's sign-in, then finishes the link.
    /// </summary>
    public class LinkCloudViewModel : MvxViewModel, ICloudServiceLinker
    {
        private readonly ICloudService cloudService;

        public LinkCloudViewModel(ICloudService cloudService)
        {
            this.cloudService = cloudService;
            LinkUnlinkCommand = new MvxCommand(LinkOrUnlink);
        }

        public IMvxCommand LinkUnlinkCommand { get; private set; }

        public Task RequestLinkedAccountAsync(ICloudService service)
        {
            Mvx.Resolve<ICloudServiceAuthenticator>().RequestAuth(service);
            return service.FinishLinkingAccountAsync();
        }

        private async void LinkOrUnlink()
        {
            if (await cloudService.HasLinkedAccountAsync())
                await cloudService.UnlinkAccountAsync();
            else
                await cloudService.LinkAccountAsync(this);
        }
    }
}
