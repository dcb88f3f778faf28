/*
 * Event data carrying the error messages and exception of a failed connection. The constructor
 * rejects null for either argument, and the array is stored and returned by reference, so later
 * changes to its elements show through.
 */
using System;

namespace Daltemex.Moxie.LogServer.Database
{
    public class ConnectionFailedEventArgs:EventArgs
    {
        private string[] _ErrorMessages;
        private Exception _Exception;

        public string[] ErrorMessages
        {
            get { return _ErrorMessages; }
        }

        public Exception Exception
        {
            get { return _Exception; }
        }

        public ConnectionFailedEventArgs(string[] errorMessages, Exception exception)
        {
            if (errorMessages == null)
                throw new ArgumentNullException("errorMessages");

            _ErrorMessages = errorMessages;

            if (exception == null)
                throw new ArgumentNullException("exception");

            _Exception = exception;
        }
    }
}
