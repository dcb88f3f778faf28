/*
 * Starts a backbone administrator, listens to its events and passes them on through this class's
 * own events. It also keeps a list of server alias strings and the licence information from the
 * most recent connection change. Startup creates every helper the other members use, so it must
 * run first. UpdateLicenseAtStudio builds a request from the cached licence information and sends
 * it to the registration service over HTTPS. If the reply holds a licence file, it posts that
 * licence through the administrator to the given computer and queue, and it closes the channel
 * factory in every case.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Windows.Controls;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Daltemex.BackboneShared;
using Daltemex.Common.Dialogs;
using Daltemex.Registration;
using System.Windows;
using System.Net;
using System.Windows.Documents;
using System.Reflection;
using Daltemex.BackboneHelper;
using Daltemex.Common;
using Daltemex.Common.Diagnostics;
using Daltemex.AliasHelper;
using Daltemex.LicensingCallHome.Properties;
using Daltemex.Licensing;
using System.Diagnostics;

namespace Daltemex.LicensingCallHome
{
    /// <summary>
    /// Wraps a TelvidorBackboneAdministrator, forwards its events to this class's own events, keeps
    /// the server alias list and the latest licence information, and can fetch a licence from the
    /// online registration service.
    /// </summary>
    public class TelvidorBackboneConnection
    {
        /// <summary>
        /// These four values are passed unchanged to StartupBackbone as the application name, major
        /// version, SID and path.
        /// </summary>
        private string ApplicationName = "CallHome";
        private string ApplicationMajorVersion = "6";
        private string DefaultSid = string.Empty;
        private string DefaultPath = string.Empty;
        /// <summary>
        /// Holds the last reply StartService stored from the registration service. It is null until
        /// a call returns, and a call that throws leaves it unchanged.
        /// </summary>
        internal LicenseFileInfo CustomerInfo { get { return _CustomerInfo; } }
        public TelvidorBackboneConnection()
        {
        }

        /// <summary>
        /// Every handler is attached before StartupBackbone runs, so events raised while it starts
        /// up already reach this instance. Members called before Startup find the administrator,
        /// alias helper and list still null.
        /// </summary>
        public void Startup()
        {   
            AliasHelper = new TelvidorAliasHelper();
            ListOfServerAliases = new List<string>();
            _TelvidorDataPipeHelper = new TelvidorBackboneAdministrator();
            Assembly assm = Assembly.GetExecutingAssembly();
            _TelvidorDataPipeHelper.ConnectExtendedEventHandler += new TelvidorBackboneAdministrator.ConnectExtendedDelegate(_TelvidorDataPipeHelper_ConnectExtendedEventHandler);
            _TelvidorDataPipeHelper.OnAliasSnapShotEventHandler += new TelvidorBackboneAdministrator.AliasSnapShotDelegate(_DataPipeHelper_OnAliasSnapShotEventHandler);
            _TelvidorDataPipeHelper.OnDataServerConnectEventHandler += _TelvidorDataPipeHelper_OnDataServerConnectEventHandler;
            _TelvidorDataPipeHelper.OnUpdatedLicenseEventHandler += _TelvidorDataPipeHelper_OnUpdatedLicenseEventHandler;
            _TelvidorDataPipeHelper.ConnectionChangedEventHandler += _TelvidorDataPipeHelper_ConnectionChangedEventHandler;
            _TelvidorDataPipeHelper.StartupBackbone(false, true, assm, "FA2572A0-78C7-475f-8BD2-1C65F29CC6FB", ApplicationName, ApplicationMajorVersion, DefaultSid, DefaultPath, System.Environment.UserName);
        }

        /// <summary>
        /// Caches licence information only when both the connection and its LicInfo are non-null,
        /// so a later connection without licence information keeps the earlier value.
        /// UpdateLicenseAtStudio returns false until this has cached something at least once.
        /// </summary>
        private void _TelvidorDataPipeHelper_ConnectionChangedEventHandler(object sender, ITelvidorHeartbeatConnection connection)
        {
            if (connection != null)
            {
                if (connection.LicInfo != null)
                {
                    _LicenseInformation = connection.LicInfo;
                }
            }
        }

        /// <summary>
        /// Relays the administrator's result unchanged; the null check skips raising when no one
        /// has subscribed.
        /// </summary>
        private void _TelvidorDataPipeHelper_OnUpdatedLicenseEventHandler(bool updated)
        {
            if (UpdatedLicenseResponseEventHandler != null)
            {
                UpdatedLicenseResponseEventHandler(updated);
            }
        }

        private void _TelvidorDataPipeHelper_OnDataServerConnectEventHandler(bool connected)
        {
            if (DataServerConnectedEventHandler != null)
            {
                DataServerConnectedEventHandler(connected);
            }
        }

       
        /// <summary>
        /// Returns the administrator's string result as is, with no checks of its own.
        /// </summary>
        public string UpdateLicenseAtDataServer(string computer, string queue)
        {
            return (_TelvidorDataPipeHelper.UpdateLicenseAtDataServer(computer, queue));
        }

        public delegate void AliasDelegate(List<string> servers);

        public event AliasDelegate AliasEventHandler;

        /// <summary>
        /// The lambda runs at once on the calling thread. It ignores its own parameters and uses
        /// the captured items and values. It rebuilds the aliases, refills the list, and then
        /// raises AliasEventHandler.
        /// </summary>
        private void _DataPipeHelper_OnAliasSnapShotEventHandler(string sourceMachine, string sourceQueue, List<IDataFolder> items, List<IDataItem> values)
        {
            AliasSnapShotDelegate crossThread = (itemsInternal, valuesInternal) =>
            {
                AliasHelper.CreateAliases(items, values);
                FillServerList();
                if (AliasEventHandler != null)
                {
                    // Subscribers get the same list instance, which is cleared and refilled when
                    // the next snapshot arrives.
                    AliasEventHandler(ListOfServerAliases);
                }

                return;
            };

            crossThread(items, values);
        }

        private delegate void AliasSnapShotDelegate(List<IDataFolder> items, List<IDataItem> values);
        public delegate void BackboneAliasDelegate(List<IDataFolder> items, List<IDataItem> values);
        public event BackboneAliasDelegate OnBackboneAliasEventHandler;

        private delegate void CrossThreadDelegate(bool success);

        /// <summary>
        /// Builds one string per program alias in the form "||computer|program". For example,
        /// computer alias SRV1 with program alias Main gives "||SRV1|Main". The list is cleared
        /// first so entries don't pile up across snapshots, and it stays empty when the helper has
        /// no aliases.
        /// </summary>
        private void FillServerList()
        {
            ListOfServerAliases.Clear();
            if (AliasHelper.Aliases != null)
            {
                for (int j = 0; j < AliasHelper.Aliases.Count; j++)
                {
                    for (int k = 0; k < AliasHelper.Aliases[j].AliasCollection.Count; k++)
                    {
                        string alias = "||" + AliasHelper.Aliases[j].AliasCollection[k].ProgramAlias.ProgramComputerAlias + "|"
                        + AliasHelper.Aliases[j].AliasCollection[k].ProgramAlias.ProgramAlias;
                        ListOfServerAliases.Add(alias);
                    }
                }
            }
        }

        public delegate void UpdatedLicenseResponseDelegate(bool updated);
        public event UpdatedLicenseResponseDelegate UpdatedLicenseResponseEventHandler;

        public delegate void DataServerConnectedDelegate(bool connected);

        public event DataServerConnectedDelegate DataServerConnectedEventHandler;

        public delegate void OnConnect();

        public event OnConnect ConnectEventHandler;

        public AliasHelper.TelvidorAliasHelper AliasHelper { get; set; }

        public List<string> ListOfServerAliases { get; set; }

        /// <summary>
        /// Drops the command information and server port and raises the parameterless
        /// ConnectEventHandler.
        /// </summary>
        private void _TelvidorDataPipeHelper_ConnectExtendedEventHandler(Backbone.ITelvidorCommandInfo commandInformation, int serverPort)
        {

            if (ConnectEventHandler != null)
            {
                ConnectEventHandler();
            }

        }

        /// <summary>
        /// Detaches the handlers before disposing the administrator so that no further events reach
        /// this instance. If Startup never ran, nothing happens. The channel factory is not touched
        /// here.
        /// </summary>
        internal void Dispose()
        {
            if (_TelvidorDataPipeHelper != null)
            {
                _TelvidorDataPipeHelper.ConnectExtendedEventHandler -= new TelvidorBackboneAdministrator.ConnectExtendedDelegate(_TelvidorDataPipeHelper_ConnectExtendedEventHandler);
                _TelvidorDataPipeHelper.OnAliasSnapShotEventHandler -= new TelvidorBackboneAdministrator.AliasSnapShotDelegate(_DataPipeHelper_OnAliasSnapShotEventHandler);
                _TelvidorDataPipeHelper.OnDataServerConnectEventHandler -= _TelvidorDataPipeHelper_OnDataServerConnectEventHandler;
                _TelvidorDataPipeHelper.OnUpdatedLicenseEventHandler -= _TelvidorDataPipeHelper_OnUpdatedLicenseEventHandler;
                _TelvidorDataPipeHelper.OnUpdatedLicenseEventHandler -= _TelvidorDataPipeHelper_OnUpdatedLicenseEventHandler;
                _TelvidorDataPipeHelper.ConnectionChangedEventHandler -= _TelvidorDataPipeHelper_ConnectionChangedEventHandler;
                _TelvidorDataPipeHelper.Dispose();
            }
        }

        private Daltemex.BackboneHelper.TelvidorBackboneAdministrator _TelvidorDataPipeHelper = null;


        /// <summary>
        /// Returns false without any network call while no licence information is cached. The
        /// finally block runs StopService whether StartService returns or throws.
        /// </summary>
        internal bool UpdateLicenseAtStudio(string computer, string queue)
        {
            if (_LicenseInformation == null)
            {
                return false;
            }

            try
            {
                return (StartService(computer, queue));
            }
            finally
            {
                StopService();
            }
        }


        private LicenseInformation _LicenseInformation = null;
        private LicenseFileInfo _CustomerInfo = null;
        private ChannelFactory<IRegistrationRequest> _ChannelFactory = null;
        /// <summary>
        /// Returns true only when the service replies with a non-null result whose LicenseFile is
        /// non-empty, and only after that result has been posted. Exceptions from the service call
        /// become false. Exceptions raised while the request is being built propagate to the
        /// caller.
        /// </summary>
        internal bool StartService(string computer, string queue)
        {
            WS2007HttpBinding binding = new WS2007HttpBinding();

            // Transport mode sends everything over TLS and carries no message-level client
            // credentials.
            binding.Security.Mode = SecurityMode.Transport;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
            binding.SendTimeout = TimeSpan.MaxValue;
            binding.CloseTimeout = TimeSpan.MaxValue;
            binding.OpenTimeout = TimeSpan.MaxValue;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.BypassProxyOnLocal = false;
            binding.UseDefaultWebProxy = true;

            // The address comes from the "RegistrationServiceAddress" app setting; the maker's address stays the default.
            _ChannelFactory = new ChannelFactory<IRegistrationRequest>(binding, new EndpointAddress(System.Configuration.ConfigurationManager.AppSettings["RegistrationServiceAddress"] ?? "https://licensing.vendor.example:443/RegistrationRequest"));


            // Accepts a server certificate only when there are no policy errors. For any other
            // outcome it writes the error flags to the event log and rejects the connection, which
            // makes the service call throw and StartService return false.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) =>
            {
                if (sslPolicyErrors == SslPolicyErrors.None)
                    return true;
                TelvidorBackboneCommon.MoxieEventLog.Write("LicencseCallHome", "SSL Certificate Failure. Error " + sslPolicyErrors.ToString(), EventLogEntryType.Error, EventLogArea.Core);
                return false;
            };

            IRegistrationRequest channel = _ChannelFactory.CreateChannel();

            LicenseFileInfo id = new LicenseFileInfo();

            id.ApplicationName = "DataServer";
            id.CompanyName = _LicenseInformation.CompanyName;
            // A new GUID is generated on every call, so each request carries a different
            // installation id.
            id.InstallationGuid = Guid.NewGuid().ToString();
            id.MachineName = Backbone.Common.TelvidorBackboneCommon.TelvidorMachineName;
            // The fingerprint is the machine profile hash in its string form.
            id.Fingerprint = MachineProfile.Profile.Hash.ToString();
            id.Password = string.Empty;

            // A missing username is sent as an empty string instead of null.
            if (_LicenseInformation.Username != null)
            {
                id.Username = _LicenseInformation.Username;
            }
            else
            {
                id.Username = string.Empty;
            }

            id.ActivationCode = _LicenseInformation.ActivationCode;
            id.AllowedMachineCodeChanges = _LicenseInformation.AllowedMachineCodeChanges;
            id.DongleNumber = _LicenseInformation.DongleNumber;
            id.InstallationLocation = _LicenseInformation.InstallationLocation;
            id.IsMachineIndependent = _LicenseInformation.IsMachineIndependent;
            id.LookForDongle = _LicenseInformation.LookForDongle;
            id.NumberOfPlayers = _LicenseInformation.NumberOfPlayers;
            id.NumberOfProducts = _LicenseInformation.NumberOfProducts;
            id.RenewalGrace = _LicenseInformation.RenewalGrace;
            id.Domain = TelvidorActiveDirectory.GetCurrentDomain();
            id.NumberOfPlayerOpenings = _LicenseInformation.NumberOfPlayerOpenings;
            id.NumberOfUsers = _LicenseInformation.NumberOfUsers;
            id.DaltemexLicenseVersion = _LicenseInformation.DaltemexLicenseVersion;
            id.TieToDomain = _LicenseInformation.TieToDomain;
            id.BackOfficeType = _LicenseInformation.BackOfficeType;
            id.CallHome = _LicenseInformation.CallHome;
            id.BackOfficeType = _LicenseInformation.BackOfficeType;
            id.NumberOfUsers = _LicenseInformation.NumberOfUsers;
            id.NumberOfPlayerOpenings = _LicenseInformation.NumberOfPlayerOpenings;
            id.DaltemexLicenseType = _LicenseInformation.DaltemexLicenseType;

            try
            {
                // The reply is stored even when it is null, so CustomerInfo reflects the latest
                // completed call.
                _CustomerInfo = channel.CallHomeEx1(id);                              
            }
            catch (Exception)
            {
                return false;
            }

            // Without a reply or licence text there is nothing to post, so no information reaches
            // the administrator.
            if (_CustomerInfo == null) { return false; }
            if (string.IsNullOrEmpty(_CustomerInfo.LicenseFile)) { return false; }

            PostLicenseInformation(computer, queue, _CustomerInfo);

            return true;

        }

        /// <summary>
        /// Copies the reply into the backbone's licence type and sends it to the given computer and
        /// queue. Any null string field on cust is replaced with an empty string on cust itself
        /// before it is copied, so the caller's object is changed. ActivationCode maps to
        /// FiveByFive and Fingerprint to MachineCode.
        /// </summary>
        public void PostLicenseInformation(string computer, string queue, LicenseFileInfo cust)
        {

            TelvidorLicenseInformation newInfo = new TelvidorLicenseInformation();

            newInfo.AllowedMachineCodeChanges = cust.AllowedMachineCodeChanges;

            if (cust.CompanyName == null) { cust.CompanyName = string.Empty; }
            newInfo.CompanyName = cust.CompanyName;

            // Always marked as containing a licence file, with an empty file name, whatever the
            // reply holds.
            newInfo.ContainsLicenseFile = true;
            if (cust.DongleNumber == null) { cust.DongleNumber = string.Empty; }
            newInfo.DongleNumber = cust.DongleNumber;

            newInfo.FileFilename = string.Empty;
            if (cust.ActivationCode == null) { cust.ActivationCode = string.Empty; }
            newInfo.FiveByFive = cust.ActivationCode;

            if (cust.InstallationLocation == null) { cust.InstallationLocation = string.Empty; }
            newInfo.InstallationLocation = cust.InstallationLocation;

            if (cust.LicenseFile == null) { cust.LicenseFile = string.Empty; }
            newInfo.LicenseFile = cust.LicenseFile;

            if (cust.LicenseFileFingerprint == null) { cust.LicenseFileFingerprint = string.Empty; }
            newInfo.LicenseFileFingerprint = cust.LicenseFileFingerprint;

            newInfo.LookForDongle = cust.LookForDongle;

            if (cust.Fingerprint == null) { cust.Fingerprint = string.Empty; }
            newInfo.MachineCode = cust.Fingerprint;

            newInfo.MachineIndependent = cust.IsMachineIndependent;
            newInfo.NumberOfPlayers = cust.NumberOfPlayers;
            newInfo.NumberOfProducts = cust.NumberOfProducts;
            newInfo.RenewalGrace = cust.RenewalGrace;

            // Relies on Startup having created the administrator; otherwise this line throws.
            _TelvidorDataPipeHelper.PostLicenseInformation(computer, queue, newInfo);
        }


        /// <summary>
        /// Does nothing before the first StartService. Otherwise it closes the factory unless it is
        /// already closed, and keeps the reference until the next StartService replaces it.
        /// </summary>
        internal void StopService()
        {
            if (_ChannelFactory == null) { return; }
            if (_ChannelFactory.State != CommunicationState.Closed)
            {
                _ChannelFactory.Close();
            }
        }
    }
}
