using System;

namespace Cyrotor.IO.Riff
{
    /// <summary>
    /// Represents a Riff stream reader exception.
    /// </summary>
    public class RiffStreamReaderException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="RiffStreamReaderException"/> class.
        /// </summary>
        public RiffStreamReaderException()
        {
            // Nothing
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="RiffStreamReaderException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RiffStreamReaderException(string message)
            : base(message)
        {
            // Nothing
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="RiffStreamReaderException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner exception.</param>
        public RiffStreamReaderException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
