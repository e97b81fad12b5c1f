using System.Threading.Tasks;
using System.Windows;
using Chance.MvvmCross.Plugins.UserInteraction;
using DorsaTia.UI.Common.Dialogs;

/// <summary>
/// Alerts in the program's dialog, shown on the UI thread; the task completes when it is closed.
/// </summary>
public sealed class UserInteractionService : IUserInteraction
{
    public Task AlertAsync(string message, string title = "", string okButton = "OK")
    {
        Application.Current.Dispatcher.Invoke(() => DorsaTiaDialog.ShowDialog(title, message, DialogButton.Ok, null));
        return Task.FromResult(true);
    }
}
