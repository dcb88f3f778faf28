/*
 * Maps the three encryption radio choices on a CommEncryptionViewModel to and from the Encryption
 * value of DataServerMessageEncryption. Initialize reloads from storage on every call, IsValid
 * always accepts the page, and SaveStateToRepository writes the chosen string and saves it.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Resources;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
    internal sealed class CommEncryptionConfigurationBL : ConfigurationBusinessLogic
    {
        #region Private attributes

        private readonly CommEncryptionViewModel _commEncryptionViewModel;
        private IUxNotifications _uIHelper = null;

        #endregion

        #region Public methods

        public override DSConfigurationViewModel ViewModel
        {
            get
            {
                return _commEncryptionViewModel;
            }
        }

        internal IUxNotifications UIHelper
        {
            get
            {
                return _uIHelper;
            }
        }
        public CommEncryptionConfigurationBL(ICommand helpCommand, IUxNotifications uIHelper)
            : this(helpCommand)
        {
            if (uIHelper == null)
            {
                throw new ArgumentNullException("uIHelper");
            }

            _uIHelper = uIHelper;
        }

        #endregion

        #region Internal and private methods

        private CommEncryptionConfigurationBL(ICommand helpCommand)
        {
            _commEncryptionViewModel = new CommEncryptionViewModel();
            _commEncryptionViewModel.HelpCommand = helpCommand;
            _commEncryptionViewModel.PageTitle = CommEncryptionOptions.PageTitle;
            // Only the Finish button is collapsed here; the visibility of the other buttons is not
            // set by this class.
            _commEncryptionViewModel.FinishButtonVisibility = Visibility.Collapsed;
        }

        public override bool IsValid()
        {
            return true;
        }

        public override void SaveStateToRepository()
        {
            SaveData(_commEncryptionViewModel);
        }

        /// <summary>
        /// There is no initialized guard, so storage is read again and a selection flag is set on
        /// every call.
        /// </summary>
        public override void Initialize()
        {
            ReadData();
        }

        public override void RefreshState()
        {
        }

        private void SaveData(CommEncryptionViewModel viewModel)
        {
            // Off is checked first, then On. When neither flag is set, the third value is written,
            // so only "Off", "On" or "On, except for files" can be saved.
            string theChoice = "Off";

            if (viewModel.IsOffSelected)
            {
                theChoice = "Off";
            }
            else if (viewModel.IsOnSelected)
            {
                theChoice = "On";
            }
            else
            {
                theChoice = "On, except for files";
            }
                                           
            // Edit followed by Save persists the single Encryption key.
            DataServerMessageEncryption.Edit("Encryption", theChoice);
            DataServerMessageEncryption.Save();

        }
        private void ReadData()
        {
            DataServerMessageEncryption.Load();
            string theChoice = DataServerMessageEncryption.FindValue("Encryption");

            // The raw stored string is kept alongside the selection flags.
            _commEncryptionViewModel.EncryptedOption = theChoice;

            // The comparison is exact and case-sensitive, so a missing value or any other text
            // selects the third option. Example: a stored "on" sets IsOnSpecialSelected.
            if (theChoice == "Off")
            {
                _commEncryptionViewModel.IsOffSelected = true;
            }
            else if (theChoice == "On")
            {
                _commEncryptionViewModel.IsOnSelected = true;
            }
            else
            {
                _commEncryptionViewModel.IsOnSpecialSelected = true;
            }
        }
        #endregion


    }
}
