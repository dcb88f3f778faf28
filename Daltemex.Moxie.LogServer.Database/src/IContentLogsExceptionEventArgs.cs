using Daltemex.Moxie.ContentLogging;
using System;

namespace Daltemex.Moxie.LogServer.Database
{
    /// <summary>
    /// Represents the container class for the content logs and exception
    /// caused reasons for the intended operation to be canceled. 
    /// </summary>
    public class IContentLogsExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the content logs involved in this file stream event.
        /// </summary>
        public IContentLog[] ContentLogs { get; private set; }

        /// <summary>
        /// Gets the error or errors that caused the processing of content logs to be cancelled.
        /// </summary>
        public string[] Errors { get; private set; }

        /// <summary>
        /// Gets the exception that occurred when the content logs were processed.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Constructor initializes the content logs, exception and error text.
        /// </summary>
        /// <param name="contentLogs">The content logs involved in this file stream event. Cannot be null or empty.</param>
        /// <param name="exception">The exception that occurred when the content logs were processed. Cannot be null.</param>
        /// <param name="errorText">The error message that occurred when the content logs were processed. Cannot be null.</param>
        public IContentLogsExceptionEventArgs(IContentLog[] contentLogs, Exception exception, string errorText)
            : this(contentLogs, exception, new[] { errorText })
        {
        }

        /// <summary>
        /// Constructor initializes the content logs, exception and error text.
        /// </summary>
        /// <param name="contentLogs">The content logs involved in this file stream event. Cannot be null or empty.</param>
        /// <param name="exception">The exception that occurred when the content logs were processed. Cannot be null.</param>
        /// <param name="errors">The error message that occurred when the content logs were processed. Cannot be null.</param>
        public IContentLogsExceptionEventArgs(IContentLog[] contentLogs, Exception exception, string[] errors)
        {
            // None of the three values is checked here, even though the parameter documentation
            // says contentLogs must not be null or empty and exception and errors must not be
            // null.
            ContentLogs = contentLogs;
            Exception = exception;
            // With the single-text constructor, Errors always holds exactly one element, which can
            // itself be null.
            Errors = errors;
        }
    }
}
