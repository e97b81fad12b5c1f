// Stand-in for MvvmCross (not served here): application, app start, view models, view-model locator and commands.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();

        IMvxViewModelLocator FindViewModelLocator();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        private IMvxViewModelLocator locator;

        /// <summary>Registration hook for the application; the base registers nothing.</summary>
        public virtual void Initialize()
        {
        }

        public IMvxViewModelLocator FindViewModelLocator()
        {
            return this.locator ?? (this.locator = this.CreateDefaultViewModelLocator());
        }

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new MvxDefaultViewModelLocator();
        }

        protected virtual IEnumerable<Type> CreatableTypes()
        {
            return this.GetType().Assembly.CreatableTypes();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(typeof(TViewModel));
        }
    }

    /// <summary>Marks a view model.</summary>
    public interface IMvxViewModel
    {
    }

    public abstract class MvxViewModel : IMvxViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised on the calling thread in this stub, whereas MvvmCross by default marshals
            // PropertyChanged to the UI thread.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            this.RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool ShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(typeof(TViewModel));
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            return Mvx.Resolve<IMvxViewDispatcher>().Close(viewModel);
        }
    }

    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType);
    }

    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual IMvxViewModel Load(Type viewModelType)
        {
            // Only constructs the view model here; MvvmCross's locator also calls its Init,
            // ReloadState and Start after construction, and none of these runs in this stub.
            return (IMvxViewModel)Mvx.IocConstruct(viewModelType);
        }
    }

    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action execute;

        public MvxCommand(Action execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Never raised in this stub; MvvmCross's command raises it from RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute()
        {
            this.execute();
        }

        public void Execute(object parameter)
        {
            this.Execute();
        }
    }
}
