using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Wpf.Platform;

/// <summary>
/// Presenter of the views: a window view is shown as its own window, any other view becomes the
/// content of the host control.
/// </summary>
public sealed class ContentHost : IMvxWpfViewPresenter
{
    private readonly ContentControl _host;

    public ContentHost(ContentControl host)
    {
        _host = host;
    }

    public void Present(FrameworkElement view)
    {
        var window = view as Window;
        if (window != null)
        {
            window.Show();
            return;
        }

        _host.Content = view;
    }

    /// <summary>
    /// Closes the window showing the view model, or empties the host if it shows it.
    /// </summary>
    public void Close(IMvxViewModel viewModel)
    {
        var window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => (w as IMvxView)?.ViewModel == viewModel);
        if (window != null)
        {
            window.Close();
            return;
        }

        if ((_host.Content as IMvxView)?.ViewModel == viewModel)
            _host.Content = null;
    }
}
