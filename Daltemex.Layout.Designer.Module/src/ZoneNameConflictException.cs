namespace Daltemex.Presentation.Design
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// This exception is thrown when a problem occurs while attempting to
    ///  resolve a zone name that has changed to another name that is already in use.
    /// </summary>
    [Serializable]
    public class ZoneNameConflictException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoneNameConflictException"/> class.
        /// </summary>
        public ZoneNameConflictException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoneNameConflictException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ZoneNameConflictException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoneNameConflictException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public ZoneNameConflictException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoneNameConflictException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is null.</exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0).</exception>
        protected ZoneNameConflictException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
