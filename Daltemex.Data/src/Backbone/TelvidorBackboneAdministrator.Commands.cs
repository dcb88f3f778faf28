using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Daltemex.Backbone;
using Daltemex.BackboneShared;
using Daltemex.Data;
using IDataItem = Daltemex.BackboneShared.IDataItem;

namespace Daltemex.BackboneHelper
{
    /// <summary>
    /// The administrator's commands: credentials posted to the data server's login queue (the
    /// answer comes as LoginCredentialResponseEventHandler), settings posted to the agent of this
    /// machine (kept in the local private section, one folder of items each, which ConnectExtended
    /// hands out again as action info), and licences posted to a program through the data server.
    /// </summary>
    public partial class TelvidorBackboneAdministrator
    {
        private const string LicenseInformationCommand = "LicenseInformation";

        /// <summary>
        /// Posts the credentials of a LoginCredentials command to the queue it names at the data
        /// server and raises LoginCredentialResponseEventHandler with the server's answer.
        /// </summary>
        /// <exception cref="InvalidOperationException">Not connected to the data server: no answer comes.</exception>
        public void PostLogon(PostCommandArgs postCommandArgs)
        {
            var answer = ConnectedConnection().PostCommand(postCommandArgs.FullDestinationQueue, postCommandArgs.BackboneCommand.ToString(), postCommandArgs.CommandInfo.CommandData);
            bool success;
            bool.TryParse(answer.Length > 0 ? answer[0] : null, out success);
            LoginCredentialResponseEventHandler?.Invoke(new LoginResponse { Success = success });
        }

        /// <summary>
        /// Posts the licence to the program (computer and queue) through the data server; a licence
        /// that does not go (not connected, refused) is written to the trace.
        /// </summary>
        public void PostLicenseInformation(string computer, string queue, TelvidorLicenseInformation licenseInformation)
        {
            var addressing = new TelvidorAddressingFactory(TelvidorPreferencesState.DefaultAddressing).IAddressing;
            addressing.BuildAddress(new TelvidorAddressFieldsArg(computer, queue));
            var text = new StringWriter();
            new XmlSerializer(typeof(TelvidorLicenseInformation)).Serialize(text, licenseInformation);
            try
            {
                ConnectedConnection().PostCommand(addressing.Address, LicenseInformationCommand,
                    new List<ITelvidorCommandData> { new TelvidorCommandData { Item = LicenseInformationCommand, Value = text.ToString() } });
            }
            catch (Exception ex) when (ex is DataServerException || ex is InvalidOperationException || ex is TimeoutException)
            {
                Trace.TraceWarning("The licence for {0} was not taken: {1}", addressing.Address, ex.Message);
            }
        }

        /// <summary>Runs a command posted through BackboneReference.</summary>
        internal void PostCommand(PostCommandArgs postCommandArgs)
        {
            if (postCommandArgs.BackboneCommand == TelvidorBackboneCommands.LoginSettings)
            {
                SaveSettings(postCommandArgs.CommandInfo.ActionInfo);
            }
            else
            {
                PostLogon(postCommandArgs);
            }
        }

        private BackboneConnection ConnectedConnection()
        {
            if (_Connection == null || !_Connection.IsConnected)
            {
                throw new InvalidOperationException("Not connected to the data server.");
            }
            return _Connection;
        }

        /// <summary>
        /// What ConnectExtended tells: the data server (its name, machine and port as queue), the
        /// applications registered with it, and the settings folders of this machine.
        /// </summary>
        private ITelvidorCommandInfo CreateConnectInformation(BackboneServerIdentifier server)
        {
            return new TelvidorCommandInfo
            {
                ApplicationName = _Connection.ServerName,
                IsDataServer = true,
                MachineName = server.Name,
                QueueName = server.QueueName,
                CommandData = new List<ITelvidorCommandData>(),
                ActionInfo = LoadSettings(),
                RegisteredApplications = _Connection.RequestRegisteredApplications()
            };
        }

        /// <summary>Raises the alias snapshot of the registered applications: a folder a computer, an item a program.</summary>
        private void RaiseAliasSnapShot(ITelvidorCommandInfo information)
        {
            var folders = new List<IDataFolder>();
            var items = new List<IDataItem>();
            var aliasXml = new TelvidorComputerAliasXml();
            foreach (var application in information.RegisteredApplications)
            {
                ITelvidorComputerAlias computerAlias = null;
                ITelvidorProgramAlias programAlias = null;
                aliasXml.GenerateAliasObjects(application.ComputerAliasXml, ref computerAlias, ref programAlias);
                if (programAlias == null)
                {
                    continue;
                }
                var folder = folders.FirstOrDefault(f => string.Equals(f.Name, computerAlias.ComputerAlias, StringComparison.OrdinalIgnoreCase));
                if (folder == null)
                {
                    folder = new DataFolder { Name = computerAlias.ComputerAlias, Guid = Guid.NewGuid().ToString() };
                    folders.Add(folder);
                }
                items.Add(new DataItem { Name = programAlias.ProgramAlias, Value = application.ComputerAliasXml, DataFolderGuid = folder.Guid });
            }
            OnAliasSnapShotEventHandler?.Invoke(information.MachineName, information.QueueName, folders, items);
        }

        /// <summary>The folders of the local private section with their items.</summary>
        private ITelvidorActionInfo LoadSettings()
        {
            var actionInfo = new TelvidorActionInfo();
            foreach (var folder in _LocalServer.Private.Children)
            {
                var settings = new DataFolder { Name = folder.Name, Guid = folder.Guid.ToString() };
                actionInfo.Folders.Add(settings);
                foreach (var item in folder.Items)
                {
                    actionInfo.Items.Add(new DataItem { Name = item.Name, Value = item.ValueText, DataFolderGuid = settings.Guid });
                }
            }
            return actionInfo;
        }

        /// <summary>Keeps the posted folders' items in the local private section, folders and items made as needed.</summary>
        private void SaveSettings(ITelvidorActionInfo actionInfo)
        {
            var root = _LocalServer.Private;
            foreach (var settings in actionInfo.Folders)
            {
                var folder = root.FindChild(settings.Name);
                if (folder == null)
                {
                    folder = new BackboneDataFolder(settings.Name);
                    root.AddChild(folder);
                    ((IDataStore)_LocalServer).CreateFolder(folder);
                }
                foreach (var setting in actionInfo.Items.Where(i => string.Equals(i.DataFolderGuid, settings.Guid, StringComparison.OrdinalIgnoreCase)))
                {
                    var item = folder.FindItem(setting.Name);
                    if (item == null)
                    {
                        _LocalServer.AddItem(folder, new BackboneDataItem(setting.Name, setting.Value ?? string.Empty, BackboneDataType.StringDataType));
                    }
                    else
                    {
                        item.Value = setting.Value ?? string.Empty;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The administrator's data server with this process's backbone: its receive queue and
    /// registration id, and the posting of commands (ITelvidorPostCommand).
    /// </summary>
    public class TelvidorBackboneReference : BackboneServerIdentifier, ITelvidorPostCommand
    {
        private readonly TelvidorBackboneAdministrator _Administrator;

        internal TelvidorBackboneReference(TelvidorBackboneAdministrator administrator, BackboneServerIdentifier server, string applicationName, Guid applicationGuid)
            : base(server.Name, server.QueueName)
        {
            _Administrator = administrator;
            ReceiveQueue = "daltemex." + (applicationName ?? string.Empty).ToLowerInvariant().Replace(' ', '_') + "." + Process.GetCurrentProcess().Id;
            ApplicationRid = applicationGuid.ToString();
        }

        /// <summary>The queue the answers to this process come to.</summary>
        public string ReceiveQueue { get; private set; }

        /// <summary>The application guid this process registered with.</summary>
        public string ApplicationRid { get; private set; }

        public void PostCommandFullPath(PostCommandArgs postCommandArgs)
        {
            _Administrator.PostCommand(postCommandArgs);
        }
    }
}
