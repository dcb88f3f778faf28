/*
 * Backs the data-proxy version of the cache and port page. It loads the cache location and
 * data-server port into a CommPortsViewModel, lets the user browse for a cache folder, and saves
 * both values back. Unlike the full cache page it has no dedicated data pipe and no cache move,
 * and the page is valid only when the cache path is non-empty and Path.GetFullPath accepts it.
 * Initialize reads the settings once and then subscribes to property changes, which refresh the
 * Finish command's enabled state.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.ViewModels;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
    internal sealed class ProxyCacheAndPortConfigurationBL : ConfigurationBusinessLogic
    {
        private readonly CommPortsViewModel _commPortsViewModel;
        /// <summary>
        /// Guards Initialize so settings are read and the handler attached only once.
        /// </summary>
        bool _isInitialized;

        IUxNotifications _uIHelper;

        public override DSConfigurationViewModel ViewModel
        {
            get { return _commPortsViewModel; }
        }

        internal IUxNotifications UIHelper
        {
            get { return _uIHelper; }
        }

        public ProxyCacheAndPortConfigurationBL(ICommand helpCommand, IUxNotifications uIHelper)
            : this(helpCommand)
        {
            if (uIHelper == null)
            {
                throw new ArgumentNullException("uIHelper");
            }

            _uIHelper = uIHelper;
        }

        /// <summary>
        /// Wires only the browse command; the move parts stay collapsed because this page never
        /// moves a cache.
        /// </summary>
        private ProxyCacheAndPortConfigurationBL(ICommand helpCommand)
        {
            _commPortsViewModel = new CommPortsViewModel();

            _commPortsViewModel.HelpCommand = helpCommand;

            _commPortsViewModel.PageTitle = ProxyOptions.Lbl_DataProxySetup;

            _commPortsViewModel.BrowseForCacheLocation = new DelegateCommand<object>((s) => BrowseForCache());
            _commPortsViewModel.CacheMovePartsVisiblity = Visibility.Collapsed;

        }

        public override bool IsValid()
        {
            return IsValidConfiguration();
        }

        public override void SaveStateToRepository()
        {
            SaveData(_commPortsViewModel);
        }

        /// <summary>
        /// Load data from repository to the BusinessLogic and perform any initialization.
        /// </summary>
        public override void Initialize()
        {
            if (!_isInitialized)
            {
                // Runs before the subscription, so loading values does not trigger the change
                // handler.
                ReadData();

                _commPortsViewModel.PropertyChanged += _commPortsViewModel_PropertyChanged;

                _isInitialized = true;
            }
        }

        public override void RefreshState()
        {
        }

        /// <summary>
        /// A missing or non-numeric stored port falls back to 2293.
        /// </summary>
        private void ReadData()
        {
            CacheSettings.Load();
            _commPortsViewModel.CacheLocation = CacheSettings.FindValue("CacheLocation");

            DataServerPortSettings.Load();
            int port;
            if (!Int32.TryParse(DataServerPortSettings.FindValue("Port"), out port))
            {
                port = 2293;
            }

            _commPortsViewModel.DataServerPort = port;

            
        }

        private void SaveData(CommPortsViewModel viewModel)
        {
            CacheSettings.Edit("CacheLocation", viewModel.CacheLocation);
            CacheSettings.Save();

            // The port is written with the invariant culture so the stored text does not depend on
            // the user's locale.
            DataServerPortSettings.Edit("Port", viewModel.DataServerPort.ToString(CultureInfo.InvariantCulture));
            DataServerPortSettings.Save();

        }

        /// <summary>
        /// Every property change re-queries Finish, since validity depends on the cache location.
        /// </summary>
        void _commPortsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            SignalCommandChanges();
        }

        private void SignalCommandChanges()
        {
            if (_commPortsViewModel.FinishCommand is DelegateCommand<object>)
            {
                (_commPortsViewModel.FinishCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            }
        }

        private bool IsValidConfiguration()
        {
            if (string.IsNullOrEmpty(_commPortsViewModel.CacheLocation))
                return false;

            return IsCachePathValid(_commPortsViewModel.CacheLocation); 
        }

        /// <summary>
        /// Only an OK result updates CacheLocation; cancelling leaves it unchanged.
        /// </summary>
        private void BrowseForCache()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _commPortsViewModel.CacheLocation = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Rejects strings that GetFullPath throws on; whether the folder exists is not checked.
        /// </summary>
        bool IsCachePathValid(string cachePath)
        {
            try
            {
                System.IO.Path.GetFullPath(cachePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
