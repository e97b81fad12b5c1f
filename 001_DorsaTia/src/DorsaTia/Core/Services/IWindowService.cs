/*
 * Tracks the last target app and whether the window is active, with change events;
 * FireIsActiveWindowChanged lets callers raise the activity event.
 */
using System;

namespace DorsaTia.Core.Services
{
    public interface IWindowService
    {
        event TargetAppChangedEventHandler TargetAppChanged;
        event EventHandler<bool> IsActiveWindowChanged;

        string LastTargetApp { get; }
        bool IsActiveWindow { get; }

        void ReactivateLastTargetApp(string windowNameToDoubleCheck = null, bool forceShowNormal = false);
        void FireIsActiveWindowChanged(bool isActive);
    }
}
