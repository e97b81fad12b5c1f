/*
 * Opens URLs and new mail messages through the shell's default handlers using Process.Start.
 */
#region

using System;
using System.Diagnostics;
using System.Windows;
using DorsaTia.Core.Services;

#endregion

namespace DorsaTia.Windows.Desktop.Services
{
    public class BrowsingDesktopService : BrowsingServiceBase, IBrowsingService
    {
        public void TryToOpenUrl(string url, string dialogCaption = null, string dialogMessage = null)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex1)
            {
                // A Win32Exception from the shell launch ends the attempt quietly. Any other
                // failure retries with IExplore.exe, and if that also throws, OpenUrlFallback
                // receives the url, the dialog texts and the second exception.
                if (ex1.GetType().ToString() == "System.ComponentModel.Win32Exception") return;
                try
                {
                    Process.Start(new ProcessStartInfo("IExplore.exe", url));
                }
                catch (Exception ex2)
                {
                    OpenUrlFallback(url, dialogCaption, dialogMessage, ex2);
                }
            }
        }

        public void TryToOpenEmailClient(string address, string subject, string body)
        {
            // Subject and body are URI-escaped, with null treated as empty; errors from the launch
            // below are caught and dropped.
            var processStartInfo = new ProcessStartInfo(string.Format("mailto:{0}?subject={1}&body={2}", address, Uri.EscapeDataString(subject ?? string.Empty), Uri.EscapeDataString(body ?? string.Empty)));
            try
            {
                Process.Start(processStartInfo);
            }
            catch (Exception)
            {
            }
        }
    }
}
