using System;

namespace Daltemex.Data
{
    /// <summary>What went wrong in a request answered later: its message and the exception, if one was thrown.</summary>
    public partial class OperationError
    {
        public OperationError(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }
    }

    public partial class OperationResultEventArgs<T>
    {
        /// <summary>A result with the error the operation met (null when none) and whether it was cancelled.</summary>
        public OperationResultEventArgs(T result, OperationError operationError, bool cancelled, object userState)
            : this(result, operationError == null ? null : operationError.Exception, userState)
        {
            OperationError = operationError;
            Cancelled = cancelled;
        }

        public OperationError OperationError { get; private set; }

        public bool Cancelled { get; private set; }
    }
}
