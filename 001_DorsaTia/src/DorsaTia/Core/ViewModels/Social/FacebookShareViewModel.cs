using DorsaTia.Core.Services;
using MvvmCross.Core.ViewModels;
using CoreResources = DorsaTia.Core.Properties.Resources;

namespace DorsaTia.Core.ViewModels.Social
{
    /// <summary>
    /// Posts the user's message with the program's link to the user's Facebook wall.
    /// </summary>
    public class FacebookShareViewModel : MvxViewModel
    {
        private readonly IFacebookService facebookService;
        private string userMessage;

        public FacebookShareViewModel(IFacebookService facebookService)
        {
            this.facebookService = facebookService;
            ShareCommand = new MvxCommand(Share);
        }

        public string UserMessage
        {
            get { return userMessage; }
            set { SetProperty(ref userMessage, value); }
        }

        public bool IsUserMessageProvided
        {
            get { return !string.IsNullOrWhiteSpace(UserMessage); }
        }

        public IMvxCommand ShareCommand { get; private set; }

        /// <summary>
        /// Signs in first if needed; the dialog closes once the post is made.
        /// </summary>
        private void Share()
        {
            facebookService.Auth();
            if (facebookService.PostToWall(UserMessage, CoreResources.FacebookShare_LinkDescription)) Close(this);
        }
    }
}
