using System;
using MvvmCross.Core.ViewModels;

namespace DorsaTia.Core.ViewModels
{
    /// <summary>
    /// Builds view models; the home view model is built once and then given out again.
    /// </summary>
    public class DorsaTiaViewModelLocator : MvxDefaultViewModelLocator
    {
        public HomeViewModel HomeViewModel { get; private set; }

        public override IMvxViewModel Load(Type viewModelType)
        {
            if (viewModelType == typeof(HomeViewModel) && HomeViewModel != null) return HomeViewModel;

            var viewModel = base.Load(viewModelType);
            if (viewModel is HomeViewModel) HomeViewModel = (HomeViewModel)viewModel;
            return viewModel;
        }
    }
}
