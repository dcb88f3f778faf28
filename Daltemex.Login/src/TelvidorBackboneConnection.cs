/*
 * Connects the login application to the message backbone, loads the login dialog settings from it,
 * posts changed settings back and sends credential checks to the data server. Startup creates the
 * backbone administrator and subscribes to its events. A connect event stores the registered
 * applications, picks the data server machine and program alias, copies the login folder's items
 * into the static TelvidorLoginSettings and then raises ConnectEventHandler. Validate and both
 * PostNewLoginDlgSettings overloads need Startup and that connect to have happened first, because
 * they read the backbone reference, the data server machine and the program alias it records.
 * Credential replies arrive as an event that sets ValidUser and ReceivedLoginResponse, which
 * callers read after Validate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Daltemex.BackboneHelper;
using OmB = Daltemex.Backbone;
using OmC = Daltemex.Backbone.Common;
using OmS = Daltemex.BackboneShared;

namespace Daltemex.Login
{
    public class TelvidorBackboneConnection
    {
        /// <summary>
        /// Signature of ConnectEventHandler, which is raised with no arguments once
        /// SetLogginDlgSettings has applied every recognised login item.
        /// </summary>
        public delegate void OnConnect();
        /// <summary>
        /// Signature of DsConnectEventHandler, which passes on the administrator's data-server
        /// connection-init notification unchanged.
        /// </summary>
        public delegate void DsConnectDelegate(ConnectStatusNotification args);
        /// <summary>
        /// Signature of LoginConnectRepsonseEventHandler, which passes on the login dialog's
        /// data-server connection-init notification unchanged.
        /// </summary>
        public delegate void LoginConnectRepsonseDelegate(ConnectStatusNotification args);

        public event OnConnect ConnectEventHandler;
        public event DsConnectDelegate DsConnectEventHandler;
        public event LoginConnectRepsonseDelegate LoginConnectRepsonseEventHandler;

        /// <summary>
        /// Registration identity handed to StartupBackbone; the name matches the "Login" written
        /// into posted settings commands, so both places must change together.
        /// </summary>
        private string ApplicationName = "Login";
        private string ApplicationMajorVersion = "6";
        /// <summary>
        /// Both empty strings are passed to StartupBackbone as the default SID and default path.
        /// </summary>
        private string DefaultSid = string.Empty;
        private string DefaultPath = string.Empty;

        /// <summary>
        /// Created by Startup; the post methods dereference it, so they all require Startup to have
        /// run first.
        /// </summary>
        private TelvidorBackboneAdministrator _TelvidorDataPipeHelper;
        /// <summary>
        /// Registered applications from the latest connect event, searched by AssignUsePermissions.
        /// </summary>
        private List<OmB.TelvidorRegisteredApplicationData> _RegisteredApplications;

        public TelvidorBackboneConnection()
        {
        }

        public void Startup()
        {
            // The administrator must exist before its handlers are attached. They are attached
            // before StartupBackbone, so any event raised while it runs already finds a handler.
            this._TelvidorDataPipeHelper = new TelvidorBackboneAdministrator();

            // GetExecutingAssembly returns the assembly that contains this class, not the host
            // executable.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            this._TelvidorDataPipeHelper.ConnectExtendedEventHandler += new TelvidorBackboneAdministrator.ConnectExtendedDelegate(_TelvidorDataPipeHelper_ConnectExtendedEventHandler);
            this._TelvidorDataPipeHelper.LoginCredentialResponseEventHandler += new TelvidorBackboneAdministrator.LoginCredentialResponseDelegate(_TelvidorDataPipeHelper_LoginCredentialResponseEventHandler);
            this._TelvidorDataPipeHelper.DataServerConnectionInitEventHandler += new TelvidorBackboneAdministrator.DataServerConnectionInitDelegate(_TelvidorDataPipeHelper_DataServerConnectionInitEventHandler);
            this._TelvidorDataPipeHelper.LoginDlgDataServerConnectionInitEventHandler += new TelvidorBackboneAdministrator.LoginDlgDataServerConnectionInitDelegate(_TelvidorDataPipeHelper_LoginDlgDataServerConnectionInitEventHandler);
            // Fires on data-server connect; its handler only records that it fired.
            this._TelvidorDataPipeHelper.OnDataServerConnectEventHandler += this._TelvidorDataPipeHelper_OnDataServerConnectEventHandler;

            // The GUID is the same application identifier PostNewLoginDlgSettings writes into
            // posted settings commands, and the current Windows user name is passed last.
            this._TelvidorDataPipeHelper.StartupBackbone(
                false, 
                true, 
                executingAssembly, 
                "CE011657-3479-427e-B53D-D8D841452395", 
                ApplicationName, 
                ApplicationMajorVersion, 
                DefaultSid, 
                DefaultPath, 
                Environment.UserName);
        }

        /// <summary>
        /// Sets the flag whatever the connected value is, so PermissionHasBeenSet only tells that
        /// this event fired at least once.
        /// </summary>
        private void _TelvidorDataPipeHelper_OnDataServerConnectEventHandler(bool connected)
        {
            this.PermissionHasBeenSet = true;
        }

        /// <summary>
        /// Detaches handlers and disposes the administrator; the null check lets it be called when
        /// Startup never ran.
        /// </summary>
        internal void Dispose()
        {
            if (this._TelvidorDataPipeHelper != null)
            {
                // A newly built delegate still removes the earlier subscription, because delegate
                // equality compares target and method, not instance.
                this._TelvidorDataPipeHelper.ConnectExtendedEventHandler -= new TelvidorBackboneAdministrator.ConnectExtendedDelegate(_TelvidorDataPipeHelper_ConnectExtendedEventHandler);
                this._TelvidorDataPipeHelper.LoginCredentialResponseEventHandler -= new TelvidorBackboneAdministrator.LoginCredentialResponseDelegate(_TelvidorDataPipeHelper_LoginCredentialResponseEventHandler);
                this._TelvidorDataPipeHelper.DataServerConnectionInitEventHandler -= new TelvidorBackboneAdministrator.DataServerConnectionInitDelegate(_TelvidorDataPipeHelper_DataServerConnectionInitEventHandler);
                this._TelvidorDataPipeHelper.LoginDlgDataServerConnectionInitEventHandler -= new TelvidorBackboneAdministrator.LoginDlgDataServerConnectionInitDelegate(_TelvidorDataPipeHelper_LoginDlgDataServerConnectionInitEventHandler);
                this._TelvidorDataPipeHelper.Dispose();
            }
        }

        /// <summary>
        /// The null check skips forwarding when nobody has subscribed, since invoking a null event
        /// throws NullReferenceException.
        /// </summary>
        private void _TelvidorDataPipeHelper_LoginDlgDataServerConnectionInitEventHandler(ConnectStatusNotification args)
        {
            if (this.LoginConnectRepsonseEventHandler != null)
            {
                this.LoginConnectRepsonseEventHandler(args);
            }
        }

        /// <summary>
        /// Same pass-through, for the general data-server init notification.
        /// </summary>
        private void _TelvidorDataPipeHelper_DataServerConnectionInitEventHandler(ConnectStatusNotification args)
        {
            if (this.DsConnectEventHandler != null)
            {
                this.DsConnectEventHandler(args);
            }
        }

        /// <summary>
        /// Handles the data server's answer to a credential command posted by Validate.
        /// </summary>
        private void _TelvidorDataPipeHelper_LoginCredentialResponseEventHandler(LoginResponse response)
        {
            // The delegate is invoked directly below, so it runs on the thread that raised the
            // event and nothing is moved to another thread.
            CrossThreadDelegate delegateDeclaration = new CrossThreadDelegate(delegate(LoginResponse responseInternal)
            {
                // ValidUser is written before ReceivedLoginResponse, so in program order the
                // result is in place before the flag reports that a reply came.
                this.ValidUser = responseInternal.Success;
                this.ReceivedLoginResponse = true;
            });
            delegateDeclaration(response);
        }

        /// <summary>
        /// Used only as the type of the local delegate in the credential response handler.
        /// </summary>
        private delegate void CrossThreadDelegate(LoginResponse response);

        /// <summary>
        /// Entry point for settings: records registered applications, resolves the data server,
        /// then copies the login folder's items into TelvidorLoginSettings and raises
        /// ConnectEventHandler.
        /// </summary>
        private void _TelvidorDataPipeHelper_ConnectExtendedEventHandler(OmB.ITelvidorCommandInfo commandInformation, int serverPort)
        {
            // A null command info leaves every earlier value, including LoginRoot and the data
            // server, untouched.
            if (commandInformation != null)
            {
                // Replaced on every connect; AssignUsePermissions reads this list right away.
                this._RegisteredApplications = commandInformation.RegisteredApplications;

                // Runs before the settings are copied, so _DsServerMachine and _Program already
                // reflect this connect when ConnectEventHandler fires.
                this.AssignUsePermissions(commandInformation.QueueName);

                // Without command data the login items are not reloaded and ConnectEventHandler is
                // not raised.
                if (commandInformation.CommandData != null)
                {
                    if (commandInformation.ActionInfo != null &&
                        commandInformation.ActionInfo.Folders != null &&
                        commandInformation.ActionInfo.Folders.Count >= 1)
                    {
                        // There is no break, so when several folders carry the login folder name
                        // the last one wins. With no match, LoginRoot keeps the folder from an
                        // earlier connect.
                        for (int folderIndex = 0; folderIndex < commandInformation.ActionInfo.Folders.Count; folderIndex++)
                        {
                            if ((string.Compare(commandInformation.ActionInfo.Folders[folderIndex].Name, "3CCFA7E9-CE8B-40a4-8920-CD5299D0FD05", true) == 0))
                            {
                                this.LoginRoot = commandInformation.ActionInfo.Folders[folderIndex];
                            }
                        }
                    }

                    // A fresh list on each connect keeps items from an earlier connect out. It
                    // stays empty when no login folder is known.
                    this.LoginChildren = new List<OmS.IDataItem>();
                    if (this.LoginRoot != null &&
                        commandInformation.ActionInfo != null &&
                        commandInformation.ActionInfo.Items != null)
                    {
                        for (int itemIndex = 0; itemIndex < commandInformation.ActionInfo.Items.Count; itemIndex++)
                        {
                            // Keeps only items whose DataFolderGuid equals the login folder's Guid
                            // ignoring case, e.g. "ab12-cd" matches "AB12-CD".
                            if (string.Compare(commandInformation.ActionInfo.Items[itemIndex].DataFolderGuid, this.LoginRoot.Guid, true) == 0)
                            {
                                this.LoginChildren.Add(commandInformation.ActionInfo.Items[itemIndex]);
                            }
                        }
                    }

                    // Called even when no item matched; then no setting changes, but
                    // ConnectEventHandler still fires.
                    this.SetLogginDlgSettings();
                }
            }
        }

        /// <summary>
        /// Uses the registration listening on targetQueue to find the data server address, then
        /// copies UsePermissions from the registration marked as the data server. Does nothing when
        /// the list is null or targetQueue is null or empty.
        /// </summary>
        private void AssignUsePermissions(string targetQueue)
        {

            if (this._RegisteredApplications != null && !string.IsNullOrEmpty(targetQueue))
            {
                string responseQueueName = string.Empty;
                for (int registerIndex = 0; registerIndex < this._RegisteredApplications.Count; registerIndex++)
                {
                    // Case is ignored by upper-casing both sides, so queue "Login.Q" matches
                    // target "LOGIN.q". With several matches, the last one whose XML yields a
                    // program alias wins.
                    if (this._RegisteredApplications[registerIndex].Queue.ToUpper() == targetQueue.ToUpper())
                    {
                        OmB.ITelvidorComputerAlias computerAlias = new OmB.TelvidorComputerAlias();
                        OmB.ITelvidorProgramAlias programAlias = new OmB.TelvidorProgramAlias();
                        OmB.TelvidorComputerAliasXml aliasXml = new OmB.TelvidorComputerAliasXml();
                        // Parses the registration's alias XML and replaces both aliases through
                        // the ref parameters, which is why programAlias can come back null.
                        aliasXml.GenerateAliasObjects(this._RegisteredApplications[registerIndex].ComputerAliasXml, ref computerAlias, ref programAlias);
                        if (programAlias != null)
                        {
                            responseQueueName = programAlias.QueueName;
                            // Validate and PostNewLoginDlgSettings send to these values. When
                            // nothing matches they keep their earlier values, or stay null if no
                            // match was ever found.
                            this._DsServerMachine = programAlias.Address;
                            this._Program = programAlias;
                        }
                    }
                }

                bool typeConverted;
                for (int appIndex = 0; appIndex < this._RegisteredApplications.Count; appIndex++)
                {
                    // IsDataServer is a string here. Values bool.TryParse rejects, such as "yes"
                    // or null, skip the entry, while "TRUE" or " true " are accepted.
                    if (bool.TryParse(this._RegisteredApplications[appIndex].IsDataServer, out typeConverted))
                    {
                        // Both the flag and the name "Data Server" (any case) must match. The last
                        // such entry wins, and when there is none
                        // TelvidorLoginSettings.UsePermissions is left unchanged.
                        if (typeConverted &&
                            (string.Compare(this._RegisteredApplications[appIndex].ApplicationName, "Data Server", true) == 0))
                        {
                            TelvidorLoginSettings.UsePermissions = this._RegisteredApplications[appIndex].UsePermissions;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each login item onto a static TelvidorLoginSettings field by its key name, compared
        /// ignoring case. Items with other names are skipped, and when a key repeats the last item
        /// wins.
        /// </summary>
        private void SetLogginDlgSettings()
        {
            if (this.LoginChildren != null)
            {
                for (int itemIndex = 0; itemIndex < this.LoginChildren.Count; itemIndex++)
                {
                    if (string.Compare(this.LoginChildren[itemIndex].Name, "52F4B3EE-F02C-46fc-875A-CEE3F277C609", true) == 0)
                    {
                        // An empty domain falls back to the current Windows domain. That value is
                        // also written into the item, so a later settings post carries it.
                        if (string.IsNullOrEmpty(this.LoginChildren[itemIndex].Value)) this.LoginChildren[itemIndex].Value = Environment.UserDomainName;
                        TelvidorLoginSettings.LoginDomain = this.LoginChildren[itemIndex].Value;
                    }
                    else if (string.Compare(this.LoginChildren[itemIndex].Name, "A57BC2E9-2107-45a9-B4F2-F5876A016CA0", true) == 0)
                    {
                        // Copied as is, even when null or empty.
                        TelvidorLoginSettings.LoginDsComputer = this.LoginChildren[itemIndex].Value;
                    }
                    else if (string.Compare(this.LoginChildren[itemIndex].Name, "083DFA6F-6E35-4930-B018-DB1F51FE0B49", true) == 0)
                    {
                        int port;
                        // Int32.TryParse normalises the value: "0042" becomes "42", while "80a" or
                        // an empty value leaves LoginPort as it was.
                        if (Int32.TryParse(this.LoginChildren[itemIndex].Value, out port))
                        {
                            TelvidorLoginSettings.LoginPort = port.ToString();
                        }
                    }
                    else if (string.Compare(this.LoginChildren[itemIndex].Name, "5CBB9E7E-2234-4651-91B3-2E6E068E1EBF", true) == 0)
                    {
                        // An empty user name falls back to the current Windows user, and that
                        // value is written back into the item.
                        if (string.IsNullOrEmpty(this.LoginChildren[itemIndex].Value)) this.LoginChildren[itemIndex].Value = Environment.UserName;
                        TelvidorLoginSettings.LoginUsername = this.LoginChildren[itemIndex].Value;
                    }
                    else if (string.Compare(this.LoginChildren[itemIndex].Name, "6AAE866C-4B60-4733-8C38-988163C6FA98", true) == 0)
                    {
                        bool useDefaultCredentials;
                        // Stored through bool.ToString, so "true" and "TRUE" both become "True";
                        // text that does not parse leaves the setting unchanged.
                        if (bool.TryParse(this.LoginChildren[itemIndex].Value, out useDefaultCredentials))
                        {
                            TelvidorLoginSettings.LoginUseWinAuthDontShowDlg = useDefaultCredentials.ToString();
                        }
                    }
                    else if (this.LoginChildren[itemIndex].Name.Equals("BA165F19-380B-4FE7-A435-90CB5C71B17A", StringComparison.OrdinalIgnoreCase))
                    {
                        // Null becomes an empty string, so AzureAdClientId is never null after
                        // this item is seen.
                        if (string.IsNullOrEmpty(this.LoginChildren[itemIndex].Value)) this.LoginChildren[itemIndex].Value = string.Empty;
                        TelvidorLoginSettings.AzureAdClientId = this.LoginChildren[itemIndex].Value;
                    }
                    else if (this.LoginChildren[itemIndex].Name.Equals("40E37474-7CCE-4E4F-AA35-22CAF2B696C4", StringComparison.OrdinalIgnoreCase))
                    {
                        // Same null-to-empty rule for the tenant id.
                        if (string.IsNullOrEmpty(this.LoginChildren[itemIndex].Value)) this.LoginChildren[itemIndex].Value = string.Empty;
                        TelvidorLoginSettings.AzureAdTenantId = this.LoginChildren[itemIndex].Value;
                    }
                }

                // Raised once per call, after every item has been applied, so subscribers read
                // complete settings.
                if (this.ConnectEventHandler != null)
                {
                    this.ConnectEventHandler();
                }
            }
        }

        /// <summary>
        /// Sends actionInfo as a LoginSettings command to machineName and queueName, naming this
        /// connection's receive queue as the reply address. Requires Startup to have run, and
        /// throws InvalidCastException if the backbone reference does not implement
        /// ITelvidorPostCommand.
        /// </summary>
        public void PostNewLoginDlgSettings(OmB.ITelvidorActionInfo actionInfo, string machineName, string queueName)
        {
            OmB.ITelvidorCommandInfo commandInfo = new OmB.TelvidorCommandInfo();

            commandInfo.ApplicationName = string.Empty;
            commandInfo.ApplicationPath = string.Empty;
            commandInfo.FriendlyName = string.Empty;
            commandInfo.ApplicationVersion = string.Empty;
            // These sender fields are fixed values and are not read from the running process.
            commandInfo.ProcessId = 1;
            commandInfo.IsDataServer = true;
            commandInfo.ApplicationGuid = "0DEB67C2-7D5C-4d4a-BBB4-125E4D0371DE";

            // Resolved from the target machine name; SenderMachine below resolves this result
            // again.
            commandInfo.MachineName = OmC.TelvidorBackboneCommon.ResolveFromDestination(machineName);
            // Replies come back to this connection's own receive queue.
            commandInfo.QueueName = this._TelvidorDataPipeHelper.BackboneReference.ReceiveQueue;
            commandInfo.ActionInfo = actionInfo;

            // A new GUID on every post, so two posts never share a ResponseGuid.
            string responseGuid = Guid.NewGuid().ToString();

            OmB.PostCommandArgs postCommandArguments = new OmB.PostCommandArgs(machineName, this._TelvidorDataPipeHelper.BackboneReference.ApplicationRid);

            postCommandArguments.BackboneCommand = OmB.TelvidorBackboneCommands.LoginSettings;
            postCommandArguments.CommandInfo = commandInfo;
            // A fixed private-queue path starting with ".", not an address built from machineName.
            // Validate builds its destination through the addressing factory instead.
            postCommandArguments.FullDestinationQueue = ".\\private$\\daltemex.agent.n";
            postCommandArguments.MachineName = machineName;
            postCommandArguments.QueueName = queueName;
            postCommandArguments.ReceiveQueue = this._TelvidorDataPipeHelper.BackboneReference.ReceiveQueue;
            postCommandArguments.ResponseGuid = responseGuid;
            postCommandArguments.SenderMachine = OmC.TelvidorBackboneCommon.ResolveFromDestination(commandInfo.MachineName);
            // Sets the attached command info's identity to the GUID and name this connection
            // registered with in Startup.
            postCommandArguments.CommandInfo.ApplicationGuid = "CE011657-3479-427e-B53D-D8D841452395";
            postCommandArguments.CommandInfo.ApplicationName = "Login";

            ((OmB.ITelvidorPostCommand)this._TelvidorDataPipeHelper.BackboneReference).PostCommandFullPath(postCommandArguments);
        }

        /// <summary>
        /// Sends the domain, user name, password and Windows-auth choice to the data server's login
        /// queue; the answer comes later through the credential response event. Requires Startup
        /// and a connect that set _DsServerMachine. useWinAuth must not be null, because ToString
        /// is called on it.
        /// </summary>
        internal void Validate(string domain, string username, string password, string useWinAuth)
        {
            // Cleared before posting, so the flag only turns true for a reply received after this
            // call.
            this.ReceivedLoginResponse = false;

            OmB.ITelvidorCommandInfo commandInfo = new OmB.TelvidorCommandInfo();
            commandInfo.ApplicationName = string.Empty;
            commandInfo.ApplicationPath = string.Empty;
            commandInfo.FriendlyName = string.Empty;
            commandInfo.ApplicationVersion = string.Empty;
            commandInfo.ProcessId = 1;
            commandInfo.IsDataServer = true;
            commandInfo.ApplicationGuid = "0DEB67C2-7D5C-4d4a-BBB4-125E4D0371DE";

            commandInfo.MachineName = OmC.TelvidorBackboneCommon.ResolveFromDestination(this._DsServerMachine);
            commandInfo.QueueName = this._TelvidorDataPipeHelper.BackboneReference.ReceiveQueue;

            // Creates the list when the new command info does not supply one, so the Add calls
            // below have a target.
            if (commandInfo.CommandData == null) commandInfo.CommandData = new List<OmB.ITelvidorCommandData>();

            OmB.ITelvidorCommandData data = new OmB.TelvidorCommandData();
            // The four entries go in the order domain, user name, password, Windows-auth flag,
            // each under its own fixed item key.
            data.Item = "491C68D7-5401-4d05-9B51-79ED5AC8A7BF";
            data.Value = domain;
            commandInfo.CommandData.Add(data);

            data = new OmB.TelvidorCommandData();
            data.Item = "8632E7CD-B99A-43fa-BD58-FD8D67316286";
            data.Value = username;
            commandInfo.CommandData.Add(data);

            data = new OmB.TelvidorCommandData();
            data.Item = "961681D7-27C7-4baa-B8CE-0DC6E620AD17";
            data.Value = password;
            commandInfo.CommandData.Add(data);

            data = new OmB.TelvidorCommandData();
            data.Item = "CF28CD83-1BE1-41c4-B06E-DB90AAD74E04";
            data.Value = useWinAuth.ToString();
            commandInfo.CommandData.Add(data);

            string responseGuid = Guid.NewGuid().ToString();

            OmB.PostCommandArgs postArguments = new OmB.PostCommandArgs(this._DsServerMachine, this._TelvidorDataPipeHelper.BackboneReference.ApplicationRid);

            postArguments.BackboneCommand = OmB.TelvidorBackboneCommands.LoginCredentials;
            // Version 11 is set only on credential commands; the settings post leaves Version at
            // the TelvidorCommandInfo default.
            commandInfo.Version = 11;
            postArguments.CommandInfo = commandInfo;
            postArguments.MachineName = this._DsServerMachine;
            postArguments.QueueName = "daltemex.ds_login";

            // Builds the destination from the data server machine and the "daltemex.ds_login"
            // queue using the default addressing preference, rather than a fixed path.
            OmB.TelvidorAddressingFactory af = new OmB.TelvidorAddressingFactory(OmB.TelvidorPreferencesState.DefaultAddressing);
            OmB.TelvidorAddressFieldsArg argument = new OmB.TelvidorAddressFieldsArg(this._DsServerMachine, "daltemex.ds_login");
            af.IAddressing.BuildAddress(argument);
            string msgAddress = af.IAddressing.Address;

            postArguments.FullDestinationQueue = msgAddress;
            postArguments.ReceiveQueue = this._TelvidorDataPipeHelper.BackboneReference.ReceiveQueue;
            postArguments.ResponseGuid = responseGuid;
            postArguments.SenderMachine = OmC.TelvidorBackboneCommon.ResolveFromDestination(commandInfo.MachineName);
            // A failed post is only written to the console. Validate still returns normally and
            // ReceivedLoginResponse stays false, so callers waiting on it see no reply, not an
            // error.
            try
            {
                this._TelvidorDataPipeHelper.PostLogon(postArguments);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Copies the current TelvidorLoginSettings back into the loaded items and posts them.
        /// Nothing is posted before a connect has set _Program, and with no login folder an empty
        /// action info is sent.
        /// </summary>
        internal void PostNewLoginDlgSettings()
        {
            OmB.ITelvidorActionInfo actionInfo = new OmB.TelvidorActionInfo();

            if (this.LoginRoot != null)
            {
                actionInfo.Folders.Add(this.LoginRoot);
                // LoginChildren is never null here, because the connect handler assigns a new list
                // right after every assignment of LoginRoot.
                for (int i = 0; i < this.LoginChildren.Count; i++)
                {
                    if (this.LoginChildren[i] != null)
                    {
                        // Each key is the one SetLogginDlgSettings reads, so an edited setting
                        // goes back into the item it came from. Upper-casing both sides gives the
                        // same result as OrdinalIgnoreCase for these hexadecimal keys.
                        if (this.LoginChildren[i].Name.ToUpper() == "52F4B3EE-F02C-46fc-875A-CEE3F277C609".ToUpper())
                        {
                            this.LoginChildren[i].Value = TelvidorLoginSettings.LoginDomain;
                        }
                        else if (this.LoginChildren[i].Name.ToUpper() == "A57BC2E9-2107-45a9-B4F2-F5876A016CA0".ToUpper())
                        {
                            this.LoginChildren[i].Value = TelvidorLoginSettings.LoginDsComputer;
                        }
                        else if (this.LoginChildren[i].Name.ToUpper() == "083DFA6F-6E35-4930-B018-DB1F51FE0B49".ToUpper())
                        {
                            this.LoginChildren[i].Value = TelvidorLoginSettings.LoginPort;
                        }
                        else if (this.LoginChildren[i].Name.ToUpper() == "5CBB9E7E-2234-4651-91B3-2E6E068E1EBF".ToUpper())
                        {
                            this.LoginChildren[i].Value = TelvidorLoginSettings.LoginUsername;
                        }
                        else if (this.LoginChildren[i].Name.ToUpper() == "6AAE866C-4B60-4733-8C38-988163C6FA98".ToUpper())
                        {
                            this.LoginChildren[i].Value = TelvidorLoginSettings.LoginUseWinAuthDontShowDlg;
                        }
                        else if (this.LoginChildren[i].Name.Equals("BA165F19-380B-4FE7-A435-90CB5C71B17A", StringComparison.OrdinalIgnoreCase))
                        {
                            this.LoginChildren[i].Value = TelvidorLoginSettings.AzureAdClientId;
                        }
                        else if (this.LoginChildren[i].Name.Equals("40E37474-7CCE-4E4F-AA35-22CAF2B696C4", StringComparison.OrdinalIgnoreCase))
                        {
                            this.LoginChildren[i].Value = TelvidorLoginSettings.AzureAdTenantId;
                        }
                        // Every non-null item is posted, including ones with unrecognised names,
                        // which keep the value they were loaded with.
                        actionInfo.Items.Add(this.LoginChildren[i]);
                    }
                }
            }

            // The target address and queue come from the program alias found for the registered
            // queue.
            if (this._Program != null)
            {
                this.PostNewLoginDlgSettings(actionInfo, this._Program.Address, this._Program.QueueName);
            }
        }

        /// <summary>
        /// Result of the last credential reply; meaningful only once ReceivedLoginResponse is true.
        /// </summary>
        public bool ValidUser { get; set; }
        /// <summary>
        /// Set to true by the data-server connect event and never cleared in this class.
        /// </summary>
        public bool PermissionHasBeenSet { get; set; }
        /// <summary>
        /// False from the start of Validate until a credential reply arrives.
        /// </summary>
        public bool ReceivedLoginResponse { get; set; }

        /// <summary>
        /// Login folder from the latest connect event that contained one.
        /// </summary>
        private OmS.IDataFolder LoginRoot { get; set; }
        /// <summary>
        /// Items of LoginRoot, rebuilt on each connect that has command data; both settings methods
        /// change their values in place.
        /// </summary>
        private List<OmS.IDataItem> LoginChildren { get; set; }

        /// <summary>
        /// Data server address taken from the program alias; null until AssignUsePermissions finds
        /// a match.
        /// </summary>
        private string _DsServerMachine;
        /// <summary>
        /// Set together with _DsServerMachine; the parameterless settings post sends nothing while
        /// it is null.
        /// </summary>
        private OmB.ITelvidorProgramAlias _Program;
    }
}
