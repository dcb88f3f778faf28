using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.SystemManager.DataPipeSetting
{
    /// <summary>
    /// Finds the data items of one set of data-pipe settings on the data server: the folder of the deployment
    /// (GlobalSettings: "||System|Global Defaults|DataPipe", the settings every data-pipe client takes;
    /// LocalSettings: "||System|Global Defaults|Local DataPipe", those of the players' local data; Server:
    /// "||System|Global Defaults|DataPipe Server"), made with its items (DataPipeConstant's names) where they are
    /// missing, and tells DataPipeSettings (PropertyChanged of Folder, DataPipeOwnerName and SourceItemSettings).
    /// </summary>
    public class DataPipeSettingsProvider : INotifyPropertyChanged
    {
        private const string GlobalDefaultsPath = "||System|Global Defaults|";

        private static readonly KeyValuePair<string, string>[] DefaultItems =
        {
            new KeyValuePair<string, string>(DataPipeConstant.UseDataPipe3DataItemName, bool.FalseString),
            new KeyValuePair<string, string>(DataPipeConstant.ClientIdentifierDataItemName, string.Empty),
            new KeyValuePair<string, string>(DataPipeConstant.ConnectionTypeDataItemName, string.Empty),
            new KeyValuePair<string, string>(DataPipeConstant.PrimaryAddressDataItemName, string.Empty),
            new KeyValuePair<string, string>(DataPipeConstant.PrimaryPortDataItemName, string.Empty),
            new KeyValuePair<string, string>(DataPipeConstant.UseSecondaryDataItemName, bool.FalseString),
            new KeyValuePair<string, string>(DataPipeConstant.SecondaryAddressDataItemName, string.Empty),
            new KeyValuePair<string, string>(DataPipeConstant.SecondaryPortDataItemName, string.Empty),
            new KeyValuePair<string, string>(DataPipeConstant.ClientCertificateDataItemName, string.Empty),
        };

        private readonly BackboneConnection _Connection;
        private readonly DataPipeDeploymentType _Deployment;
        private BackboneDataFolder _Folder;
        private string _DataPipeOwnerName;
        private List<BackboneDataItem> _SourceItemSettings = new List<BackboneDataItem>();

        public DataPipeSettingsProvider(BackboneConnection connection, DataPipeDeploymentType deployment)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
            _Deployment = deployment;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The locator of the deployment's settings folder.</summary>
        public string FolderPath
        {
            get
            {
                switch (_Deployment)
                {
                    case DataPipeDeploymentType.LocalSettings:
                        return GlobalDefaultsPath + "Local DataPipe";
                    case DataPipeDeploymentType.Server:
                        return GlobalDefaultsPath + "DataPipe Server";
                    default:
                        return GlobalDefaultsPath + "DataPipe";
                }
            }
        }

        /// <summary>The settings folder; null before ForceRefresh found it.</summary>
        public BackboneDataFolder Folder
        {
            get { return _Folder; }
        }

        /// <summary>Whose settings these are: the data server that keeps them.</summary>
        public string DataPipeOwnerName
        {
            get { return _DataPipeOwnerName; }
        }

        /// <summary>The settings' data items, one for each of DataPipeConstant's names.</summary>
        public IEnumerable<BackboneDataItem> SourceItemSettings
        {
            get { return _SourceItemSettings; }
        }

        /// <summary>Finds (or makes) the settings folder and its items, and tells their users.</summary>
        public void ForceRefresh()
        {
            if (!_Connection.IsInitialized)
            {
                return;
            }
            try
            {
                _Folder = _Connection.EnsureFullPath(FolderPath);
                foreach (var item in DefaultItems.Where(d => _Folder.FindItem(d.Key) == null))
                {
                    _Connection.AppendPublishItem(_Folder, new BackboneDataItem(item.Key, item.Value, BackboneDataType.StringDataType));
                }
                _SourceItemSettings = DefaultItems.Select(d => _Folder.FindItem(d.Key)).Where(i => i != null).ToList();
            }
            catch (Exception ex) when (ex is DataServerException || ex is ArgumentException || ex is TimeoutException)
            {
                DataManagerTraceSources.DataManagerTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "The data-pipe settings {0} were not found: {1}", FolderPath, ex.Message);
            }
            _DataPipeOwnerName = _Connection.ServerName;
            OnPropertyChanged("Folder");
            OnPropertyChanged("DataPipeOwnerName");
            OnPropertyChanged("SourceItemSettings");
        }

        /// <summary>Lets the settings go: no more is told.</summary>
        public void CleanUp()
        {
            PropertyChanged = null;
            _Folder = null;
            _SourceItemSettings = new List<BackboneDataItem>();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
