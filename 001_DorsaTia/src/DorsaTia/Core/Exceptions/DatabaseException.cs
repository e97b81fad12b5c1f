using System;

namespace DorsaTia.Core.Exceptions
{
    /// <summary>
    /// The local database cannot be used.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The local database file cannot be created or opened.
    /// </summary>
    public class DatabaseCreationException : DatabaseException
    {
        public DatabaseCreationException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
