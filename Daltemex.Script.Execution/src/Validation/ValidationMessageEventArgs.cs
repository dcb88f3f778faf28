/*
 * Passes a single ValidationMessage to event handlers. The message is set once in the constructor
 * and is read-only afterwards.
 */
using System;

namespace Daltemex.Script.Execution.Validation
{
    public class ValidationMessageEventArgs : EventArgs
    {
        #region Constructors
        public ValidationMessageEventArgs(ValidationMessage validationMessage)
        {
            this.ValidationMessage = validationMessage;
        }
        #endregion

        #region Properties
        public ValidationMessage ValidationMessage { get; private set; }
        #endregion
    }
}
