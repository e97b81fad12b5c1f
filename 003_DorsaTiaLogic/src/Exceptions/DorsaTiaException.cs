using System;

namespace DorsaTia.Logic.Exceptions
{
    /// <summary>
    /// This is the common error type the app's parts raise and catch. Its constructors only pass
    /// their arguments on to Exception.
    /// </summary>
    public class DorsaTiaException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DorsaTiaException"/> class.
        /// </summary>
        public DorsaTiaException()
            : base()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DorsaTiaException"/> class.
        /// </summary>
        /// <param name="message">String for the Exception's Message</param>
        public DorsaTiaException(String message)
            : base(message)
        {

        }
    
        /// <summary>
        /// Initializes a new instance of the <see cref="DorsaTiaException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public DorsaTiaException(String message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
