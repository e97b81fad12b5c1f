/*
 * Base for browser services, giving subclasses one way to fall back when no browser can be opened.
 */
using System;
using Chance.MvvmCross.Plugins.UserInteraction;
using DorsaTia.Core.Exceptions;
using MvvmCross.Platform;

namespace DorsaTia.Core.Services
{
    public abstract class BrowsingServiceBase
    {
        /// <summary>
        /// No browser could be started: the address is shown to the user instead.
        /// </summary>
        protected void OpenUrlFallback(string url, string dialogCaption, string dialogMessage, Exception ex)
        {
            // Reported as a handled warning, with the address in the log text, before any dialog
            // is tried.
            BugHandler.Handle(ex, "OpenUrlFallback: " + url, true);

            IUserInteraction userInteraction;
            // With no IUserInteraction registered, the failure is only reported and nothing is
            // shown.
            if (!Mvx.TryResolve(out userInteraction)) return;

            // Example: message "Open this:" and address U give "Open this:", a newline, then U; an
            // empty message gives U alone.
            var message = string.IsNullOrEmpty(dialogMessage) ? url : dialogMessage + Environment.NewLine + url;
            // The alert task is not awaited, so the method returns before the user closes it.
            userInteraction.AlertAsync(message, dialogCaption ?? string.Empty, "OK");
        }
    }
}
