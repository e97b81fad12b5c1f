/*
 * Event data that carries a setting's new value, set once in the constructor.
 */
using System;

namespace DorsaTia.Core.Services
{
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
