/*
 * Exception type for encryption failures, with an optional inner exception.
 */
using System;

namespace DorsaTia.Core.Exceptions
{
    public class EncryptionException : Exception
    {
        public EncryptionException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
