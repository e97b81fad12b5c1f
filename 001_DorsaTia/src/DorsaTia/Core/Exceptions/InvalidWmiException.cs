using System;

namespace DorsaTia.Core.Exceptions
{
    /// <summary>
    /// Windows Management Instrumentation gave no usable answer.
    /// </summary>
    public class InvalidWmiException : Exception
    {
        public InvalidWmiException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
