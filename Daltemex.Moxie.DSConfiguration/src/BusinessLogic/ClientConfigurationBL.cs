/*
 * Loads the client registration passphrase options and the default player content flag into a
 * ClientConfigurationViewModel, validates them and writes them back to their two settings stores.
 * Initialize reads both stores once, and later calls keep whatever the user has edited. Every
 * property change on the view model raises CanExecuteChanged on its Next command, so IsValid is
 * asked again; it runs the passphrase check only while UsePassphrase is on. SaveStateToRepository
 * writes the view model back, but skips the passphrase while the box still holds the mask shown
 * for a server-applied passphrase.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.ViewModels;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
    internal sealed class ClientConfigurationBL : ConfigurationBusinessLogic
    {
        #region Private attributes

        private readonly ClientConfigurationViewModel _clientConfigViewModel;
        /// <summary>
        /// Passphrase as read from the settings, before any masking is applied; it is handed to
        /// PassphraseValidator together with the server-applied flag and the mask.
        /// </summary>
        private string _originalPassphrase = null;
        /// <summary>
        /// Parsed from DataServerPassphraseApplied in ReadData; it stays false when that value is
        /// missing or is not a boolean.
        /// </summary>
        private bool _dataServerHasAppliedPassphrase = false;
        private bool _isInitialized = false;
        private IUxNotifications _uIHelper = null;

        #endregion

        #region Public methods

        public override DSConfigurationViewModel ViewModel
        {
            get
            {
                return _clientConfigViewModel;
            }
        }

        internal IUxNotifications UIHelper
        {
            get
            {
                return _uIHelper;
            }
        }

        /// <summary>
        /// The private constructor runs first, so the view model is already built and wired before
        /// a null uIHelper throws.
        /// </summary>
        public ClientConfigurationBL(ICommand helpCommand, IUxNotifications uIHelper)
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

        /// <summary>
        /// The PropertyChanged handler is attached here, before ReadData runs, so the property sets
        /// done while loading can also re-raise CanExecuteChanged on Next.
        /// </summary>
        private ClientConfigurationBL(ICommand helpCommand)
        {
            _clientConfigViewModel = new ClientConfigurationViewModel();
            _clientConfigViewModel.HelpCommand = helpCommand;

            _clientConfigViewModel.FinishButtonVisibility = Visibility.Collapsed;
            _clientConfigViewModel.PageTitle = ClientConfigurationOptions.PageTitle;
            _clientConfigViewModel.PropertyChanged += new PropertyChangedEventHandler(_clientConfigViewModel_PropertyChanged);
        }

        public override bool IsValid()
        {
            return IsValidInternal();
        }

        public override void SaveStateToRepository()
        {
            SaveData(_clientConfigViewModel);
        }

        public override void Initialize()
        {
            // The guard stops a second Initialize from overwriting the user's edits with the
            // stored values.
            if (!_isInitialized)
            {
                ReadData();
                _isInitialized = true;
            }
        }

        public override void RefreshState()
        {
        }

        private void ReadData()
        {
            DefaultPlayerContentSettings.Load();
            string useDefaultPlayerContentString = DefaultPlayerContentSettings.FindValue("UseDefaultPlayerContent");
            bool useDefaultPlayerContent = false;
            // A missing or unparsable value leaves the flag false.
            Boolean.TryParse(useDefaultPlayerContentString, out useDefaultPlayerContent);
            _clientConfigViewModel.UseDefaultPlayerContent = useDefaultPlayerContent;

            ClientRegistrationAccessSettings.Load();
            string usePassphraseString = ClientRegistrationAccessSettings.FindValue("UsePassphrase");
            string passphraseString = ClientRegistrationAccessSettings.FindValue("Passphrase");
            string usePlayerIDString = ClientRegistrationAccessSettings.FindValue("UsePlayerId");
            string dataServerPassphraseAppliedString = ClientRegistrationAccessSettings.FindValue("DataServerPassphraseApplied");

            _originalPassphrase = passphraseString;
            bool usePassphrase = false;
            bool usePlayerID = false;
            Boolean.TryParse(usePassphraseString, out usePassphrase);
            Boolean.TryParse(usePlayerIDString, out usePlayerID);

            _dataServerHasAppliedPassphrase = false;
            Boolean.TryParse(dataServerPassphraseAppliedString, out _dataServerHasAppliedPassphrase);
            // Example: DataServerPassphraseApplied is "True" and the local Passphrase is empty, so
            // the box shows fifteen asterisks instead of an empty string. _originalPassphrase
            // still holds the unmasked value.
            if (_dataServerHasAppliedPassphrase && string.IsNullOrEmpty(passphraseString))
            {
                // Passphrase stored locally is empty, however, Data Server has an applied passhrase
                // display a masking string in UI pssphrase text box
                passphraseString = MaskingPassphraseString;
            }

            _clientConfigViewModel.UsePlayerID = usePlayerID;
            _clientConfigViewModel.UsePassphrase = usePassphrase;
            _clientConfigViewModel.Passphrase = passphraseString;
        }

        /// <summary>
        /// Fifteen asterisks. SaveData treats an entry equal to it, ignoring case, as not
        /// re-entered, and it is also passed to PassphraseValidator.
        /// </summary>
        private static readonly string MaskingPassphraseString = new string('*', 15);

        private void SaveData(ClientConfigurationViewModel viewModel)
        {
            string enteredPassphrase = viewModel.Passphrase;
            // When UsePassphrase is off, or when the box still holds the mask, the stored
            // Passphrase is left as it was.
            if (viewModel.UsePassphrase && string.Compare(enteredPassphrase, MaskingPassphraseString, StringComparison.OrdinalIgnoreCase) != 0)
            {
                // Save passphrase only if the passphrase has been entered or modified 
                ClientRegistrationAccessSettings.Edit("Passphrase", enteredPassphrase);
            }
            // bool.ToString writes "True" or "False", which Boolean.TryParse in ReadData reads
            // back.
            ClientRegistrationAccessSettings.Edit("UsePassphrase", viewModel.UsePassphrase.ToString());
            ClientRegistrationAccessSettings.Edit("UsePlayerId", viewModel.UsePlayerID.ToString());
            ClientRegistrationAccessSettings.Save();

            // This store is edited and saved separately, after the registration store has already
            // been saved.
            DefaultPlayerContentSettings.Edit("UseDefaultPlayerContent", viewModel.UseDefaultPlayerContent.ToString());
            DefaultPlayerContentSettings.Save();
        }

        #endregion

        #region Event Handlers

        void _clientConfigViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SignalCommandChanges();
        }

        #endregion

        #region Validation

        private bool IsValidInternal()
        {
            PassphraseValidator passphraseValidator = new PassphraseValidator();
            bool usePassphraseChecked = _clientConfigViewModel.UsePassphrase;
            string passphrase = _clientConfigViewModel.Passphrase;
            string confirmPassphrase = _clientConfigViewModel.ConfirmPassphrase;

            bool valid = false;

            // With the passphrase option off, the passphrase and confirmation fields are not
            // checked at all.
            if (usePassphraseChecked == false)
            {
                valid = true;
            }
            else
            {
                valid = passphraseValidator.Validate(_originalPassphrase, _dataServerHasAppliedPassphrase, passphrase, confirmPassphrase, MaskingPassphraseString);
            }

            return valid;
        }

        #endregion

        #region Private support

        private void SignalCommandChanges()
        {
            // A Next command that is not a DelegateCommand<object> is not signalled.
            DelegateCommand<object> delegateCmd = _clientConfigViewModel.NextCommand as DelegateCommand<object>;
            if (delegateCmd != null)
                delegateCmd.RaiseCanExecuteChanged();
        }

        #endregion
    }

}
