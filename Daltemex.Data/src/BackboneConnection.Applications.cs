using System;
using System.ComponentModel;

namespace Daltemex.Data
{
    /// <summary>The end of a request answered later: its error (null when none) and the caller's user state.</summary>
    public partial class BackboneConnection
    {
        /// <summary>Raised on the dispatcher when an application was removed (RemoveApplication), with its user state.</summary>
        public event EventHandler<OperationCompletedEventArgs> RemoveApplicationCompleted;

        /// <summary>
        /// Removes an application from the data server: its folder (||System|Installed|name) with everything in it; the
        /// other clients see the folder go. RemoveApplicationCompleted tells the end, with the user state.
        /// </summary>
        public void RemoveApplication(BackboneDataFolder applicationFolder, object userState)
        {
            Exception error = null;
            try
            {
                if (applicationFolder == null || applicationFolder.Parent == null)
                {
                    throw new ArgumentException("An application folder is needed.", "applicationFolder");
                }
                Delete(applicationFolder);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is DataServerException || ex is TimeoutException || ex is System.IO.IOException)
            {
                error = ex;
            }
            Post(() => RemoveApplicationCompleted?.Invoke(this, new OperationCompletedEventArgs(error, false, userState)));
        }
    }
}
