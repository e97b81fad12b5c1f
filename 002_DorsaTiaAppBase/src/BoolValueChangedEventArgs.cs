/*
 * Carries one boolean to handlers of a change event; Value reads and writes a private field.
 */
using System;

namespace DorsaTia.AppBase
{
    public class BoolValueChangedEventArgs : EventArgs
    {
        private bool boolValue;

        public BoolValueChangedEventArgs(bool value)
        {
            this.Value = value;
        }

        public bool Value
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }
    }
}
