/*
 * The final wizard page, which lists the notifications gathered by earlier operations. On load it
 * adds a "no changes" entry when the list is empty and picks instructions based on whether any
 * error is present. Navigation follows from errors: with any error, Previous and Cancel are
 * enabled and Next is off; otherwise the reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Resources;

#pragma warning disable 1591
namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class ResultsViewModel : BaseViewModel, IWizardPage
    {
        private string _resultInstructions;
        private List<OperationNotification> _resultCollection;


        public string ResultInstructions
        {
            get { return _resultInstructions; }
            set
            {
                if (_resultInstructions != value)
                {
                    _resultInstructions = value;
                    RaisePropertyChanged(() => ResultInstructions);
                }
            }
        }


        /// <summary>
        /// Keeps a reference to the caller's list itself, so entries the caller adds later and the
        /// entry GenerateSteps adds are shared.
        /// </summary>
        public ResultsViewModel(ref List<OperationNotification> operationResult)
        {
             _resultCollection = operationResult;
        }

        #region IWizardPage Members

        public List<OperationNotification> ResultCollection
        {
            get { return _resultCollection; }
        }


        public ICommand LoadedCommand
        {
            get { return new DelegateCommand(GenerateSteps); }
        }

        private void GenerateSteps()
        {
            // The placeholder is Information level, so an empty list leads to the normal
            // instructions, and a later load does not add it twice.
            if (ResultCollection.Count() == 0)
            {
                ResultCollection.Add(new OperationNotification(QLC.NoChangesPerformed, MessageType.Information));
            }
            if (ResultCollection.Where(o => o.MessageLevel == MessageType.Error).Count() > 0)
            {
                ResultInstructions = QLC.ConfigurationResultErrorInstructions;
            }
            else
            {
                ResultInstructions = QLC.ConfigurationResultInstructions;
            }
        }

        public bool NextAllowed
        {
            // Next is enabled only when no notification is an error.
            get { return ResultCollection.Where(o => o.MessageLevel == MessageType.Error).Count() == 0; }
        }

        public bool PreviousAllowed
        {
            get { return ResultCollection.Where(o => o.MessageLevel == MessageType.Error).Count() > 0; }
        }

        public override bool CancelAllowed
        {
            get { return PreviousAllowed; }
        }
        #endregion
    }
}

#pragma warning restore 1591
