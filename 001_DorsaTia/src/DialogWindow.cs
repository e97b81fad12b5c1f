using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;

/// <summary>
/// Base window of the dialog views. Setting ViewModel also makes it the DataContext, so the
/// views' bindings read the view model.
/// </summary>
public class DialogWindow : Window, IMvxView
{
    private IMvxViewModel _viewModel;

    public IMvxViewModel ViewModel
    {
        get { return _viewModel; }
        set
        {
            _viewModel = value;
            DataContext = value;
        }
    }

    /// <summary>
    /// Enter presses this button, and it takes the focus.
    /// </summary>
    protected void SetDefaultButton(Button button)
    {
        button.IsDefault = true;
        button.Focus();
    }

    /// <summary>
    /// Moves the dialog back into the working area when part of it lies outside.
    /// </summary>
    protected void Shift()
    {
        if (double.IsNaN(Left) || double.IsNaN(Top))
            return;

        var area = SystemParameters.WorkArea;
        var left = Math.Max(area.Left, Math.Min(Left, area.Right - ActualWidth));
        var top = Math.Max(area.Top, Math.Min(Top, area.Bottom - ActualHeight));
        if (left != Left)
            Left = left;
        if (top != Top)
            Top = top;
    }

    /// <summary>
    /// The dialogs' buttons carry no command of their own; each closes the dialog.
    /// </summary>
    protected void OnButtonClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    protected static void InvokeAfterDelay(Action action, int milliseconds)
    {
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
        timer.Tick += (s, e) =>
        {
            timer.Stop();
            action();
        };
        timer.Start();
    }
}
