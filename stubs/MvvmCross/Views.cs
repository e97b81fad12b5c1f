// Stand-in for MvvmCross (not served here): the view contract, the views container and the view dispatcher.
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Core.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxViewsContainer
    {
        void Add<TViewModel, TView>() where TViewModel : IMvxViewModel where TView : IMvxView;

        void Add(Type viewModelType, Type viewType);

        Type GetViewType(Type viewModelType);
    }

    /// <summary>Shows the registered view of a view model and closes it again.</summary>
    public interface IMvxViewDispatcher : IMvxMainThreadDispatcher
    {
        bool ShowViewModel(Type viewModelType);

        bool Close(IMvxViewModel viewModel);
    }

    internal sealed class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> views = new Dictionary<Type, Type>();

        public void Add<TViewModel, TView>() where TViewModel : IMvxViewModel where TView : IMvxView
        {
            this.Add(typeof(TViewModel), typeof(TView));
        }

        public void Add(Type viewModelType, Type viewType)
        {
            lock (this.views)
                this.views[viewModelType] = viewType;
        }

        public Type GetViewType(Type viewModelType)
        {
            Type viewType;
            lock (this.views)
                if (this.views.TryGetValue(viewModelType, out viewType))
                    return viewType;
            throw new MvxException("No view is registered for " + viewModelType.FullName);
        }
    }
}
