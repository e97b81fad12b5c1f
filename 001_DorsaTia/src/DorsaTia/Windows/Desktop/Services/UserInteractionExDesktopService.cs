/*
 * Shows error alerts through the app's dialog with an OK button and optional error details. The
 * okButton argument is not passed to the dialog.
 */
using System.Threading.Tasks;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common.Dialogs;
using JanZeman.Com.System.Threading.Tasks;
using DorsaTia.Windows.Common;
using System;

namespace DorsaTia.Windows.Desktop.Services
{
	public class UserInteractionExDesktopService : UserInteractionExServiceBase, IUserInteractionExService
	{
		public void AlertError (string message, Action done = null, string title = "", string errorDetails = "", string okButton = "OK")
		{
			DorsaTiaDialog.ShowDialog (title, message, DialogButton.Ok, errorDetails);
			// The callback runs only after the dialog call has returned.
			done?.Invoke ();
		} 

        public Task AlertErrorAsync (string message, string title = "", string errorDetails = "", string okButton = "OK")
		{
			DorsaTiaDialog.ShowDialog (title, message, DialogButton.Ok, errorDetails);
			// The dialog call has already run before the return, so the task handed back is
			// complete.
			return TaskExt.Empty;
		}
	}
}
