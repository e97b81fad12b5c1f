// Stand-in for MvvmCross (not served here): the WPF setup, the presenter contract and the WPF view dispatcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Wpf.Platform
{
    public interface IMvxWpfViewPresenter
    {
        void Present(FrameworkElement view);

        void Close(IMvxViewModel viewModel);
    }

    public abstract class MvxWpfSetup
    {
        private readonly Dispatcher uiThreadDispatcher;
        private readonly IMvxWpfViewPresenter presenter;

        protected MvxWpfSetup(Dispatcher uiThreadDispatcher, IMvxWpfViewPresenter presenter)
        {
            this.uiThreadDispatcher = uiThreadDispatcher;
            this.presenter = presenter;
        }

        public virtual void Initialize()
        {
            Mvx.RegisterSingleton(this.CreateDebugTrace());
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new MvxWpfViewDispatcher(this.uiThreadDispatcher, this.presenter));
            var views = new MvxViewsContainer();
            Mvx.RegisterSingleton<IMvxViewsContainer>(views);
            this.AddViewsByTheirViewModelProperty(views);
            var app = this.CreateApp();
            Mvx.RegisterSingleton(app);
            app.Initialize();
            Mvx.RegisterSingleton(app.FindViewModelLocator());
            this.InitializeLastChance();
        }

        protected abstract IMvxApplication CreateApp();

        protected abstract IMvxTrace CreateDebugTrace();

        /// <summary>Hook run at the end of Initialize; the base adds nothing.</summary>
        protected virtual void InitializeLastChance()
        {
        }

        protected virtual IEnumerable<Type> CreatableTypes()
        {
            return this.GetType().Assembly.CreatableTypes();
        }

        /// <summary>A view of this assembly serves the view model type of its most derived ViewModel property.</summary>
        private void AddViewsByTheirViewModelProperty(IMvxViewsContainer views)
        {
            // Views are matched only by the type of their ViewModel property here, while MvvmCross
            // also matches by attribute and by name, so a view whose property is plain
            // IMvxViewModel gets no entry in this stub.
            foreach (var viewType in this.CreatableTypes().Where(t => typeof(IMvxView).IsAssignableFrom(t)))
            {
                for (var type = viewType; type != null; type = type.BaseType)
                {
                    var property = type.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (property != null && property.PropertyType != typeof(IMvxViewModel) && typeof(IMvxViewModel).IsAssignableFrom(property.PropertyType))
                    {
                        views.Add(property.PropertyType, viewType);
                        break;
                    }
                }
            }
        }
    }

    internal sealed class MvxWpfViewDispatcher : MvxSingleton<IMvxMainThreadDispatcher>, IMvxViewDispatcher
    {
        private readonly Dispatcher dispatcher;
        private readonly IMvxWpfViewPresenter presenter;

        public MvxWpfViewDispatcher(Dispatcher dispatcher, IMvxWpfViewPresenter presenter)
        {
            this.dispatcher = dispatcher;
            this.presenter = presenter;
        }

        public bool RequestMainThreadAction(Action action)
        {
            if (this.dispatcher.CheckAccess())
                action();
            else
                this.dispatcher.Invoke(action);
            return true;
        }

        public bool ShowViewModel(Type viewModelType)
        {
            return this.RequestMainThreadAction(() =>
            {
                var viewModel = Mvx.Resolve<IMvxViewModelLocator>().Load(viewModelType);
                var view = (IMvxView)Mvx.IocConstruct(Mvx.Resolve<IMvxViewsContainer>().GetViewType(viewModelType));
                view.ViewModel = viewModel;
                this.presenter.Present((FrameworkElement)view);
            });
        }

        public bool Close(IMvxViewModel viewModel)
        {
            return this.RequestMainThreadAction(() => this.presenter.Close(viewModel));
        }
    }
}
