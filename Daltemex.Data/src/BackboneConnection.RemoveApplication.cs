using System;
using System.ComponentModel;

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// Raised when this connection's removal of an application's folder from the data server completes; its user
        /// state is the application's Guid. The player and script managers (040, 055) drop that application's row.
        /// </summary>
        public event EventHandler<OperationCompletedEventArgs> RemoveApplicationCompleted;

        protected void OnRemoveApplicationCompleted(OperationCompletedEventArgs e)
        {
            var handler = RemoveApplicationCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>The end of a data-server operation: its error (null when it succeeded) and the caller's user state.</summary>
    public class OperationCompletedEventArgs : AsyncCompletedEventArgs
    {
        public OperationCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }
}
