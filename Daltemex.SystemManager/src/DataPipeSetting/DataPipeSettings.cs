/*
 * Exposes the backbone data items that hold a data pipe's connection settings as properties that
 * raise change notifications. The constructor builds a DataPipeSettingsProvider for the connection
 * and deployment type and listens to it. When the provider reports SourceItemSettings,
 * UpdateSettingItem routes each item by its Name to the matching property. Each property setter
 * moves the ValueChanged handler from the old item to the new one and then raises PropertyChanged.
 * The client certificate item also drives ClientCertificateVM, which is rebuilt when that item is
 * replaced or reports a value change. SaveSettings writes user values back into the items, and
 * Reset detaches everything.
 */
using System;
using System.ComponentModel;

using Daltemex.Data;

namespace Daltemex.SystemManager.DataPipeSetting
{
    public partial class DataPipeSettings : INotifyPropertyChanged
    {
        #region private fields
        /// <summary>
        /// Created in the constructor for the same connection and deployment type; its
        /// notifications feed the data item properties through UpdateSettingItem.
        /// </summary>
        private DataPipeSettingsProvider _SettingsProvider;
        private BackboneConnection _Connection;
        private string _DataPipeOwnerName;
        private BackboneDataItem _DataItemUseDP3;
        private BackboneDataItem _DataItemPrimaryAddress;
        private BackboneDataItem _DataItemPrimaryPort;
        private BackboneDataItem _DataItemUseSecondary;
        private BackboneDataItem _DataItemSecondaryAddress;
        private BackboneDataItem _DataItemSecondaryPort;
        private BackboneDataItem _DataItemClientIdentifier;
        private BackboneDataItem _dataItemConnectionType;
        private BackboneDataItem _dataItemClientCertificate;
        /// <summary>
        /// Derived from the client certificate item's value by EnsureClientCertificateVM, and set
        /// to null when that item or its value is null.
        /// </summary>
        private ClientCertificateViewModel _clientCertificateVM;
        #endregion

        #region Public Properties
        /// <summary>
        /// Fixed at construction; only Server makes the constructor refresh the provider at once.
        /// </summary>
        public DataPipeDeploymentType DataPipeDeployment { get; private set; }

        public BackboneConnection Connection
        {
            get { return _Connection; }
            set { _Connection = value; }
        }
        public string DataPipeOwnerName
        {
            get { return _DataPipeOwnerName; }
            set
            {
                // Skipping an equal value keeps PropertyChanged from firing when nothing changed.
                if (value == _DataPipeOwnerName)
                    return;
                _DataPipeOwnerName = value;
                OnPropertyChanged("DataPipeOwnerName");
            }
        }

        public BackboneDataItem DataItemUseDP3
        {
            get { return _DataItemUseDP3; }
            set
            {
                // Assigning the current item again does nothing, so its ValueChanged handler is
                // not attached a second time.
                if (value == _DataItemUseDP3)
                    return;
                // The handler comes off the old item before the swap and goes onto the new one
                // after it, so a replaced item no longer reaches dItem_ValueChanged; every data
                // item property below follows this pattern.
                DataItemChanging(_DataItemUseDP3);
                _DataItemUseDP3 = value;
                DataItemChanged(_DataItemUseDP3, "DataItemUseDP3");
            }
        }

        public BackboneDataItem DataItemPrimaryAddress
        {
            get { return _DataItemPrimaryAddress; }
            set 
            {
                if (value == _DataItemPrimaryAddress)
                    return;
                DataItemChanging(_DataItemPrimaryAddress); 
                _DataItemPrimaryAddress = value;
                DataItemChanged(_DataItemPrimaryAddress, "DataItemPrimaryAddress");
            }
        }

        public BackboneDataItem DataItemPrimaryPort
        {
            get { return _DataItemPrimaryPort; }
            set 
            {
                if (value == _DataItemPrimaryPort)
                    return;
                DataItemChanging(_DataItemPrimaryPort); 
                _DataItemPrimaryPort = value;
                DataItemChanged(_DataItemPrimaryPort, "DataItemPrimaryPort");
            }
        }

        public BackboneDataItem DataItemUseSecondary
        {
            get { return _DataItemUseSecondary; }
            set 
            {
                if (value == _DataItemUseSecondary)
                    return;
                DataItemChanging(_DataItemUseSecondary); 
                _DataItemUseSecondary = value;
                DataItemChanged(_DataItemUseSecondary, "DataItemUseSecondary");
            }
        }

        public BackboneDataItem DataItemSecondaryAddress
        {
            get { return _DataItemSecondaryAddress; }
            set 
            {
                if (value == _DataItemSecondaryAddress)
                    return;
                DataItemChanging(_DataItemSecondaryAddress); 
                _DataItemSecondaryAddress = value;
                DataItemChanged(_DataItemSecondaryAddress, "DataItemSecondaryAddress");
            }
        }

        public BackboneDataItem DataItemSecondaryPort
        {
            get { return _DataItemSecondaryPort; }
            set 
            {
                if (value == _DataItemSecondaryPort)
                    return;
                DataItemChanging(_DataItemSecondaryPort);
                _DataItemSecondaryPort = value;
                DataItemChanged(_DataItemSecondaryPort, "DataItemSecondaryPort");
            }
        }

        public BackboneDataItem DataItemClientIdentifier
        {
            get { return _DataItemClientIdentifier; }
            set 
            {
                if (value == _DataItemClientIdentifier)
                    return;
                DataItemChanging(_DataItemClientIdentifier); 
                _DataItemClientIdentifier = value;
                DataItemChanged(_DataItemClientIdentifier, "DataItemClientIdentifier");
            }
        }

        public BackboneDataItem DataItemConnectionType
        {
            get { return _dataItemConnectionType; }
            set
            {
                if (value == _dataItemConnectionType)
                    return;
                DataItemChanging(_dataItemConnectionType);
                _dataItemConnectionType = value;
                DataItemChanged(_dataItemConnectionType, "DataItemConnectionType");
            }
        }

        public BackboneDataItem DataItemClientCertificate
        {
            get { return _dataItemClientCertificate; }
            set
            {
                if (value == _dataItemClientCertificate)
                    return;

                DataItemChanging(_dataItemClientCertificate);
                _dataItemClientCertificate = value;

                // Runs before DataItemChanged, so ClientCertificateVM already matches the new
                // item, and its own change event has fired, by the time DataItemClientCertificate
                // is announced.
                EnsureClientCertificateVM();

                DataItemChanged(_dataItemClientCertificate, "DataItemClientCertificate");
            }
        }

        public ClientCertificateViewModel ClientCertificateVM
        {
            get { return _clientCertificateVM; }
            set
            {
                if (_clientCertificateVM != value)
                {
                    _clientCertificateVM = value;
                    OnPropertyChanged("ClientCertificateVM");
                }
            }
        }
        #endregion

        #region INotify Interface
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        public DataPipeSettings(BackboneConnection conn, DataPipeDeploymentType deployType)
        {
            // The check comes before any field is set, so a null connection leaves no half-built
            // provider behind.
            if (conn == null)
                throw new ArgumentNullException("Connection Argument is null in DataPipeSettings");

            _Connection = conn;
            DataPipeDeployment = deployType;

            _SettingsProvider = new DataPipeSettingsProvider(conn, DataPipeDeployment);
            // The handler is attached before the forced refresh, so change notifications the
            // refresh raises reach this object.
            _SettingsProvider.PropertyChanged += _SettingsProvider_PropertyChanged;
            // Other deployment types get no refresh here; their items stay null until Refresh is
            // called or the provider reports on its own.
            if (deployType == DataPipeDeploymentType.Server)
                _SettingsProvider.ForceRefresh();
        }
        #endregion

        #region Public Methods
        public void Refresh()
        {
            // Results arrive later through _SettingsProvider_PropertyChanged, not as a return
            // value.
            _SettingsProvider.ForceRefresh();
        }

        public bool Reset()
        {
            // Only the provider is cleaned up and the handlers detached; the item fields keep
            // their references, so SaveSettings can still write to them afterwards.
            if (_SettingsProvider != null)
                _SettingsProvider.CleanUp();

            if (DataItemUseDP3 != null)
                DataItemUseDP3.ValueChanged -= dItem_ValueChanged;

            if (DataItemClientIdentifier != null)
                DataItemClientIdentifier.ValueChanged -= dItem_ValueChanged;

            if (DataItemConnectionType != null)
                DataItemConnectionType.ValueChanged -= dItem_ValueChanged;

            if (DataItemClientCertificate != null)
                DataItemClientCertificate.ValueChanged -= dItem_ValueChanged;

            if (DataItemPrimaryAddress != null)
                DataItemPrimaryAddress.ValueChanged -= dItem_ValueChanged;

            if (DataItemPrimaryPort != null)
                DataItemPrimaryPort.ValueChanged -= dItem_ValueChanged;

            if (DataItemUseSecondary != null)
                DataItemUseSecondary.ValueChanged -= dItem_ValueChanged;

            if (DataItemSecondaryAddress != null)
                DataItemSecondaryAddress.ValueChanged -= dItem_ValueChanged;

            if (DataItemSecondaryPort != null)
                DataItemSecondaryPort.ValueChanged -= dItem_ValueChanged;

            // Reaching this line yields true; an exception from CleanUp propagates instead of
            // returning false.
            return true;
        }

        public void SaveSettings(bool useDataPipe, string clientIdentifier, string primaryAddress, string primaryPort, bool useSecondary, string secondaryAddress, string secondaryPort, string secure, string clientCertificate)
        {
            // A failure part way leaves earlier items written and later ones unchanged; the
            // exception is rethrown, so the caller learns that the save failed.
            try
            {
                // Each item is written only when it has been received; a null item silently skips
                // its argument.
                if (DataItemUseDP3 != null)
                    DataItemUseDP3.Value = useDataPipe.ToString();

                if (DataItemClientIdentifier != null)
                    DataItemClientIdentifier.Value = clientIdentifier;

                // The secure argument is what lands in the connection type item.
                if (DataItemConnectionType != null)
                    DataItemConnectionType.Value = secure;

                if (DataItemPrimaryAddress != null)
                    DataItemPrimaryAddress.Value = primaryAddress;

                if (DataItemPrimaryPort != null)
                    DataItemPrimaryPort.Value = primaryPort;

                if (DataItemUseSecondary != null)
                    DataItemUseSecondary.Value = useSecondary.ToString();

                if (DataItemSecondaryAddress != null)
                    DataItemSecondaryAddress.Value = secondaryAddress;

                if (DataItemSecondaryPort != null)
                    DataItemSecondaryPort.Value = secondaryPort;

                if (DataItemClientCertificate != null)
                    DataItemClientCertificate.Value = clientCertificate;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Event Handlers
        private void _SettingsProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The provider's property name chooses the branch; names not listed here are ignored.
            if (e.PropertyName == "DataPipeOwnerName")
            {
                DataPipeOwnerName = _SettingsProvider.DataPipeOwnerName;
            }
            else if (e.PropertyName == "Folder")
            {
                if (DataPipeDeployment == DataPipeDeploymentType.Server)
                {
                    var folder = _SettingsProvider.Folder;
                }

            }
            else if (e.PropertyName == "SourceItemSettings")
            {
                // Each reported item goes through UpdateSettingItem; reporting the same items
                // again changes nothing because the setters ignore an equal item.
                foreach (var source in _SettingsProvider.SourceItemSettings)
                {
                    UpdateSettingItem(source);
                }
            }
        }
        #endregion

        #region Private Methods

        private BackboneDataItem SubscribeToDataItem(BackboneDataPointer dataItemPointer)
        {
            var dItem = _Connection[dataItemPointer] as BackboneDataItem;

            if (dItem == null)
                return null;
            return dItem;
        }

        /// <summary>
        /// Null-safe, since the old item is null on the first assignment of each property.
        /// </summary>
        private void DataItemChanging(BackboneDataItem dItem)
        {
            if (dItem != null)
                dItem.ValueChanged -= dItem_ValueChanged;
        }

        /// <summary>
        /// PropertyChanged fires even when the new item is null, so bindings see a cleared item
        /// too.
        /// </summary>
        private void DataItemChanged(BackboneDataItem dItem, string propertyName)
        {
            if (dItem != null)
                dItem.ValueChanged += dItem_ValueChanged; ;

            OnPropertyChanged(propertyName);
        }

        private void dItem_ValueChanged(object sender, EventArgs e)
        {
            // Every data item is subscribed, but only a value change on the client certificate
            // item leads to any work.
            if (sender == DataItemClientCertificate)
            {
                EnsureClientCertificateVM();
            }
        }
        
        /// <summary>
        /// Routes a provider item to the property whose constant equals its Name; for example an
        /// item named "Primary Port" becomes DataItemPrimaryPort. A null item or a name matching no
        /// constant is ignored.
        /// </summary>
        private void UpdateSettingItem(BackboneDataItem dItem)
        {
            if (dItem == null)
                return;

            var name = dItem.Name;
            // The string switch compares ordinally, so "primary port" in lower case would not
            // match any case.
            switch (name)
            {
                case DataPipeConstant.UseDataPipe3DataItemName:
                    DataItemUseDP3 = dItem;
                    break;
                case DataPipeConstant.PrimaryAddressDataItemName:
                    DataItemPrimaryAddress = dItem;
                    break;
                case DataPipeConstant.PrimaryPortDataItemName:
                    DataItemPrimaryPort = dItem;
                    break;
                case DataPipeConstant.UseSecondaryDataItemName:
                    DataItemUseSecondary = dItem;
                    break;
                case DataPipeConstant.SecondaryAddressDataItemName:
                    DataItemSecondaryAddress = dItem;
                    break;
                case DataPipeConstant.SecondaryPortDataItemName:
                    DataItemSecondaryPort = dItem;
                    break;
                case DataPipeConstant.ClientIdentifierDataItemName:
                    DataItemClientIdentifier = dItem;
                    break;
                case DataPipeConstant.ConnectionTypeDataItemName:
                    DataItemConnectionType = dItem;
                    break;
                case DataPipeConstant.ClientCertificateDataItemName:
                    DataItemClientCertificate = dItem;
                    break;
            }
        }

        private void EnsureClientCertificateVM()
        {
            // A missing item or a null value clears the view model instead of querying the
            // repository.
            if (DataItemClientCertificate == null || DataItemClientCertificate.Value == null)
            {
                ClientCertificateVM = null;
            }
            else
            {
                // Logs the deployment type and the raw stored value before the lookup.
                DataManagerTraceSources.DataManagerTraceSource.TraceInformation("EnsureClientCertificateVM {0} {1}", DataPipeDeployment, DataItemClientCertificate.Value);
                // The value is passed through as string, so a value that is not a string reaches
                // the repository as null.
                ClientCertificateVM = ClientCertificateRepository.GetClientCertificateFromStorage(DataItemClientCertificate.Value as string);
            }
        }
        
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
