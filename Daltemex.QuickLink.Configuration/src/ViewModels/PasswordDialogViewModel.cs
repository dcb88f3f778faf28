/*
 * View model for a password prompt. It holds the prompt text and the secret the user types, and
 * both raise change notifications for binding. GetUserInput returns the typed secret to whoever
 * opened the dialog through IPromptDialog.
 */
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Configuration.ViewModels.Dialogs;
using System.Linq.Expressions;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    /// <summary>
    /// Viewmodel for password pop-up.
    /// </summary>
    public class PasswordDialogViewModel : BaseViewModel, IPromptDialog
    {
        #region Private Fields
        string _prompt;
        string _userSecret;
        #endregion
        
        public PasswordDialogViewModel()
        {

        }
        
        /// <summary>
        /// Initializes the View model with the prompt message.
        /// </summary>
        public PasswordDialogViewModel(string message)
        {
            // A null or empty message leaves Prompt null, and no notification is raised during
            // construction.
            if (!string.IsNullOrEmpty(message))
            { 
                Prompt = message;
            }
        }

        public string Prompt
        {
            get { return _prompt; }
            set
            {
                // Assigning the same string again is ignored, so no redundant PropertyChanged is
                // raised.
                if (_prompt != value)
                {
                    _prompt = value;
                    RaisePropertyChanged(() => Prompt);                
                }
            
            }
        
        }

        public string UserSecret
        {
            get { return _userSecret; }
            set
            {
                if (_userSecret != value)
                {
                    _userSecret = value;
                    RaisePropertyChanged(() => UserSecret);
                }
            }
        }
        
        /// <summary>
        /// Gets the value of the user's secret input.
        /// </summary>
        public string GetUserInput()
        {
            // Reads the backing field directly, so this matches UserSecret and is null if nothing
            // was ever entered.
            return _userSecret;
        }


    }
}
