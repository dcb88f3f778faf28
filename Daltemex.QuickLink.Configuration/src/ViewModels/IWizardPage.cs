using Daltemex.QuickLink.Configuration.Models;
using System.Collections.Generic;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    /// <summary>
    /// Interface for wizard pages.  Also controls the retrieval of
    /// information from the WizardPage
    /// </summary>
    public interface IWizardPage
    {
        /// <summary>
        /// Indicates Next button allowed
        /// </summary>
        bool NextAllowed { get; }
        /// <summary>
        /// Indicates Previous button is allowed
        /// </summary>
        bool PreviousAllowed { get; }
        /// <summary>
        /// Indicates if the cancel button is allowed
        /// </summary>
        bool CancelAllowed { get; }
        /// <summary>
        /// Indicates whether this implements interface is the
        /// execute page
        /// </summary>
        bool IsExecutePage { get; }
        /// <summary>
        /// Set events and manually raiase the messages for the initial
        /// navigation.
        /// </summary>
        void OnWizardPanelDisplayed();
        /// <summary>
        /// Returns the summary information for the page
        /// </summary>
        IEnumerable<string> RetrieveSummarySteps();

        /// <summary>
        /// If a page implements a the Execute Page, this method will execute
        /// all code to run the operations.
        /// </summary>
        /// <param name="messageCollection">Outputs the success or failure of each operation.</param>
        bool ExecuteOperation(out IList<OperationNotification> messageCollection);
        /// <summary>
        /// If a page implements the execute page, this method will rollback the operations.
        /// </summary>
        bool RollbackOperation(out IList<OperationNotification> messageCollection);
        /// <summary>
        /// Indicates if this implements of the interface has Operations loaded.
        /// </summary>
        bool HasOperations();
    }
}
