/*
 * Base class for wizard-page view models. It supplies defaults that subclasses override: no
 * operations, not an execute page, cancel allowed, an empty summary, and execute and rollback that
 * report success.
 */
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class BaseViewModel : NotificationObject
    {
        #region virtual public properties 
        public virtual bool HasOperations()
        {
            return false;
        }

        public virtual bool IsExecutePage
        {
            get { return false; }
        }

        public virtual bool CancelAllowed
        {
            get { return true; }
        }

        #endregion

        #region virtual methods

        public virtual void OnWizardPanelDisplayed(){}

        public virtual IEnumerable<string> RetrieveSummarySteps()
        {
            return (new List<string>()).ToArray();
        }

        /// <summary>
        /// Both execute and rollback always assign a fresh empty list to messageCollection and
        /// return true. A caller can therefore enumerate the messages without a null check on a
        /// page that doesn't override them.
        /// </summary>
        public virtual bool ExecuteOperation(out IList<OperationNotification> messageCollection)
        {
            messageCollection = new List<OperationNotification>();
            return true;
        }

        public virtual bool RollbackOperation(out IList<OperationNotification> messageCollection)
        {
            messageCollection = new List<OperationNotification>();
            return true;
        }
        #endregion
    }
}
