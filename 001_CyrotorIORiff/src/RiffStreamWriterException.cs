using System;

namespace Cyrotor.IO.Riff
{
    /// <summary>
    /// Represents an exception occuring when writing a Riff stream.
    /// </summary>
    public class RiffStreamWriterException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RiffStreamWriterException"/>
        /// class.
        /// </summary>
        public RiffStreamWriterException()
        {
            // Nothing
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RiffStreamWriterException"/>
        /// class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RiffStreamWriterException(string message)
            : base(message)
        {
            // Nothing
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RiffStreamWriterException"/>
        /// class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner exception.</param>
        public RiffStreamWriterException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
