/*
 * Exception type with the four standard constructors, including the protected serialization
 * constructor that works with the Serializable attribute so instances can be serialized; it adds
 * no members of its own and is excluded from code coverage.
 */
namespace Daltemex.Moxie.LogServer.Database.Management
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    [Serializable]
    [ExcludeFromCodeCoverage]
    public class CreateDatabaseException
        : Exception
    {
        #region Constructors (4)(4)

        public CreateDatabaseException()
            : base()
        { }

        public CreateDatabaseException(string message)
            : base(message)
        { }

        public CreateDatabaseException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected CreateDatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion Constructors
    }
}
