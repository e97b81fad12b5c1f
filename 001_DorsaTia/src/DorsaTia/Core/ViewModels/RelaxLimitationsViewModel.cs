using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels.Social;
using MvvmCross.Core.ViewModels;

namespace DorsaTia.Core.ViewModels
{
    /// <summary>
    /// The limitations are relaxed for a user signed in with Facebook who likes or shared about
    /// the program.
    /// </summary>
    public class RelaxLimitationsViewModel : MvxViewModel
    {
        private readonly IFacebookService facebookService;

        public RelaxLimitationsViewModel(IFacebookService facebookService)
        {
            this.facebookService = facebookService;
            AuthCommand = new MvxCommand(Auth);
            ShareCommand = new MvxCommand(() => ShowViewModel<FacebookShareViewModel>());
        }

        public bool IsRelaxed
        {
            get { return facebookService.IsRelaxed; }
        }

        public IMvxCommand AuthCommand { get; private set; }
        public IMvxCommand ShareCommand { get; private set; }

        public void Close()
        {
            Close(this);
        }

        private void Auth()
        {
            facebookService.Auth();
            RaisePropertyChanged(nameof(IsRelaxed));
        }
    }
}
