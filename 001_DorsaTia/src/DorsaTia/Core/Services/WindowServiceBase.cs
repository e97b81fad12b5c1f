/*
 * Base for tracking windows. Subclasses supply the target app and reactivation, and call
 * FireIsActiveWindowChanged, which sets IsActiveWindow before raising the event, even when the
 * value is unchanged.
 */
using System;

namespace DorsaTia.Core.Services
{
    public abstract class WindowServiceBase
    {
        public abstract event TargetAppChangedEventHandler TargetAppChanged;

        public event EventHandler<bool> IsActiveWindowChanged;

        public abstract string LastTargetApp { get; }
        public abstract bool IsActiveWindow { get; protected set; }

        public abstract void ReactivateLastTargetApp(string windowNameToDoubleCheck = null, bool forceShowNormal = false);

        protected void FireIsActiveWindowChanged(bool isActive)
        {
            IsActiveWindow = isActive;
            IsActiveWindowChanged?.Invoke(this, isActive);
        }
    }
}
