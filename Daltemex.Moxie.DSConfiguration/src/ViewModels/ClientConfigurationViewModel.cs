/*
 * Adds the client settings page's bindable state to the shared base view model: a page title,
 * flags for player ID, passphrase use and default player content, and the passphrase with its
 * confirmation. Each setter stores its value and calls the base class's OnPropertyChanged only on
 * a real change.
 */
namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public sealed class ClientConfigurationViewModel : DSConfigurationViewModel
    {
        private string _pageTitle;
        private bool _usePlayerID;
        bool _UsePassphrase;
        /// <summary>
        /// Both passphrase fields start as empty strings rather than null, so bindings see text
        /// from the outset.
        /// </summary>
        string _Passphrase = "";
        string _ConfirmPassphrase = "";
        bool _UseDefaultPlayerContent;

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    OnPropertyChanged("PageTitle");
                }
            }
        }

        public bool UsePlayerID
        {
            get { return _usePlayerID; }
            set
            {
                if (_usePlayerID != value)
                {
                    _usePlayerID = value;
                    OnPropertyChanged("UsePlayerID");
                }
            }

        }
        /// <summary>
        /// Toggling this flag leaves Passphrase and ConfirmPassphrase as they were; turning it off
        /// clears neither.
        /// </summary>
        public bool UsePassphrase
        {
            get { return _UsePassphrase; }
            set
            {
                if (_UsePassphrase != value)
                {
                    _UsePassphrase = value;
                    OnPropertyChanged ("UsePassphrase");
                }
            }
        }

        public string Passphrase
        {
            get { return _Passphrase; }
            set
            {
                if (_Passphrase != value)
                {
                    _Passphrase = value;
                    OnPropertyChanged ("Passphrase");
                }
            }
        }

        /// <summary>
        /// Kept separately from Passphrase; nothing in this class compares the two.
        /// </summary>
        public string ConfirmPassphrase
        {
            get { return _ConfirmPassphrase; }
            set
            {
                if (_ConfirmPassphrase != value)
                {
                    _ConfirmPassphrase = value;
                    OnPropertyChanged ("ConfirmPassphrase");
                }
            }

        }

        public bool UseDefaultPlayerContent
        {
            get { return _UseDefaultPlayerContent; }
            set
            {
                if (_UseDefaultPlayerContent != value)
                {
                    _UseDefaultPlayerContent = value;
                    OnPropertyChanged ("UseDefaultPlayerContent");
                }
            }
        }
    }
}
