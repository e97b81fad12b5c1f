/*
 * A plain Exception subclass whose three constructors pass an optional message and inner exception
 * straight to the base.
 */
using System;

namespace DorsaTia.Win.Common.Licensing
{
    public class ClockManipulationException : Exception
    {
        public ClockManipulationException() : base() { }

        public ClockManipulationException(string message) : base(message) { }

        public ClockManipulationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
