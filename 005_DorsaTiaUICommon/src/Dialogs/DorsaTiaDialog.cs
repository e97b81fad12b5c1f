using System;
using System.Windows;

namespace DorsaTia.UI.Common.Dialogs
{
    public enum DialogButton
    {
        Ok
    }

    /// <summary>
    /// Message box with a title, a message and optional details below the message.
    /// </summary>
    public static class DorsaTiaDialog
    {
        public static void ShowDialog(string title, string message, DialogButton button = DialogButton.Ok, string details = null)
        {
            string text = string.IsNullOrEmpty(details) ? message : message + Environment.NewLine + Environment.NewLine + details;
            MessageBox.Show(text, title, MessageBoxButton.OK);
        }
    }
}
