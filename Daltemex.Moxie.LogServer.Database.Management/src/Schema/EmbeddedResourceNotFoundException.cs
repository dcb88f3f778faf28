namespace Daltemex.Moxie.LogServer.Database.Management.Schema
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Embedded resource not found exception
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable()]
    public class EmbeddedResourceNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceNotFoundException"/> class.
        /// </summary>
        public EmbeddedResourceNotFoundException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public EmbeddedResourceNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceNotFoundException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected EmbeddedResourceNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public EmbeddedResourceNotFoundException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }
}
