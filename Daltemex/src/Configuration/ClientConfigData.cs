/*
 * Holds a client's configuration and converts it to and from a clientconfiguration XML document.
 * That configuration covers the data pipe servers, the script task list, scheduled transmission,
 * the spot schedule, the log server and a watermark flag. The string constructor applies
 * InitializeClientConfig defaults and then calls BuildFromString, which sends each known child
 * element to a Process method that updates the matching fields. Value rebuilds the whole XML from
 * the current state on every read, with ScriptTasksXml and GetScheduledTransmission supplying
 * sub-elements, so reading and writing share the same element and attribute names. Parse and build
 * errors are swallowed, which leaves either partially updated fields or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Configuration
{
    public class ClientConfigData
    {
        private const string ClientAttributeName = "client";
        private const string ConfigElementName = "clientconfiguration";
        private const string DataPipeElementName = "datapipe";
        private const string EnabledAttributeName = "enabled";
        private const string IPAttributeName = "ip";
        private const string PathAttributeName = "path";
        private const string PortAttributeName = "port";
        private const string PrimaryDataPipeElementName = "primary";
        private const string ScheduledAssignedItemElementName = "assigneditem";
        private const string ScheduledTransmissionElementName = "scheduledtransmission";
        private const string ScheduleElementName = "schedule";
        private const string ScriptTaskElementName = "task";
        private const string ScriptTaskExecutionElementName = "scripttaskexecution";
        private const string ScriptTaskListElementName = "scripttasklist";
        private const string ScriptTaskPathAttributeName = "path";
        /// <summary>
        /// Read only as a fallback task name when a task element has no path attribute; it is never
        /// written.
        /// </summary>
        private const string ScriptTaskScriptAttributeName = "script";
        private const string SecondaryDataPipeElementName = "secondary";
        private const string SpotInterruptAttributeName = "interrupt";
        private const string SpotScheduleElementName = "spotSchedule";
        private const string TaskActiveAttributeName = "active";
        private const string TransmissionElementName = "transmission";
        private const string logServerConfigName = "logserver";
        private const string logServerIdName = "id";
        private const string miscConfigName = "misc";
        private const string disconnectedWatermarkName = "disconnectedWM";

        /// <summary>
        /// Static, so it is shared by every instance: the version attribute parsed by any
        /// BuildFromString call is the one all later AsXmlString calls write.
        /// </summary>
        private static string _version = string.Empty; // will be set to "3.0" if empty.

        #region constructors

        /// <summary>
        /// Defaults are applied first, so any field the XML leaves out, or that a swallowed parse
        /// error stops short of, keeps its default.
        /// </summary>
        public ClientConfigData(string configXml)
        {
            InitializeClientConfig();
            BuildFromString(configXml);
        }

        /// <summary>
        /// Defaults only; the task list starts empty.
        /// </summary>
        public ClientConfigData()
        {
            InitializeClientConfig();
        }

        #endregion constructors

        #region properties

        public string ClientIdentifier
        {
            get { return _clientIdentifier; }
            set { _clientIdentifier = value; }
        }

        public bool DisconnectedWaterMark
        {
            get { return _disconnectedWaterMark; }
            set { _disconnectedWaterMark = value; }
        }

        public int PrimaryDataPipePort
        {
            get { return _primaryDataPipeServerPort; }
            set { _primaryDataPipeServerPort = value; }
        }

        public string PrimaryDataPipeServerIp
        {
            get { return _primaryDataPipeServerIP; }
            set { _primaryDataPipeServerIP = value; }
        }

        /// <summary>
        /// Written as the enabled attribute of scripttaskexecution; ProcessTasksListInfo loads it,
        /// but AssignScriptTasksFromString does not.
        /// </summary>
        public bool ScriptTaskExecutionEnabled { get; set; }

        public int SecondaryDataPipePort
        {
            get { return _secondaryDataPipeServerPort; }
            set { _secondaryDataPipeServerPort = value; }
        }

        public string SecondaryDataPipeServerIp
        {
            get { return _secondaryDataPipeServerIP; }
            set { _secondaryDataPipeServerIP = value; }
        }

        /// <summary>
        /// Loaded from the interrupt attribute, where unparseable text yields 0.
        /// </summary>
        public int SpotInterruptMode { get; set; }

        public string SpotSchedule { get; set; }

        /// <summary>
        /// Returns the live dictionary, so callers' changes show up in ScriptTasks and Value. Keys
        /// use the default case-sensitive string comparer, so task names differing only in case are
        /// separate entries.
        /// </summary>
        public Dictionary<string, bool> Tasks
        {
            get { return _taskList; }
        }

        public string TransmissionAssignedPath { get; set; }

        public string TransmissionSchedulePath { get; set; }

        public bool UseLocalDataPipeData
        {
            get { return _useLocalData; }
            set { _useLocalData = value; }
        }

        public bool UseScheduledTransmission { get; set; }

        public bool UseSecondaryDataPipeServer
        {
            get { return _useSecondaryDatapipeServer; }
            set { _useSecondaryDatapipeServer = value; }
        }

        /// <summary>
        /// Serialized afresh from the current fields on each read; an exception while building
        /// yields an empty string.
        /// </summary>
        public string Value
        {
            get
            {
                return AsXmlString();
            }
        }

        public string LogServerConfigPath
        {
            get { return _logServerConfigPath; }
            set { _logServerConfigPath = value; }
        }

        public string LogServerId
        {
            get { return _logServerId; }
            set { _logServerId = value; }
        }

        /// <summary>
        /// Contains only the scripttasklist fragment (the execution flag plus one task element per
        /// dictionary entry), not the rest of the configuration.
        /// </summary>
        public string ScriptTasks
        {
            get { return ScriptTasksXml().ToString(); }
        }

        #endregion properties

        #region methods

        #region public

        /// <summary>
        /// Method to allow program to add or modify a specific script/task variable.
        /// </summary>
        public void AddOrModifyTask(String taskname, bool enabled)
        {
            // A null name throws from ContainsKey, since Dictionary rejects null keys.
            if (_taskList.ContainsKey(taskname))
            {
                _taskList[taskname] = enabled;
            }
            else
            {
                _taskList.Add(taskname, enabled);
            }
        }

        public void RemoveTask(String taskname)
        {
            // Names that are not present are ignored, so a second removal of the same name does
            // nothing.
            if (_taskList.ContainsKey(taskname))
            {
                _taskList.Remove(taskname);
            }
        }

        /// <summary>
        /// Replaces the task list with the path attribute of each child element, all marked
        /// enabled. Any active attribute, any legacy script attribute and the scripttaskexecution
        /// flag in the input are ignored, and children without a path are skipped.
        /// </summary>
        public void AssignScriptTasksFromString(string tasks)
        {
            try
            {
                // build elements from xml file
                XElement elemts = XElement.Parse(tasks);
                if (elemts != null)
                {
                    // Clearing happens only after Parse succeeds, so malformed XML ends in the
                    // empty catch with the current list untouched.
                    _taskList.Clear();

                    foreach (XElement elem in elemts.Elements())
                    {
                        XAttribute pathAttr = elem.Attribute(PathAttributeName);

                        if (pathAttr != null)
                        {
                            // AddOrModifyTask, rather than Add, lets a repeated path overwrite the
                            // earlier entry instead of throwing.
                            AddOrModifyTask(pathAttr.Value, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion public

        #region private

        /// <summary>
        /// Output shape: a scripttasklist holding one scripttaskexecution element, then a task
        /// element with active and path attributes for each entry in dictionary order.
        /// ProcessTasksListInfo reads this same shape back.
        /// </summary>
        private XElement ScriptTasksXml()
        {
            // always build a scripttasklist element for this type of output.

            XElement masterElement = new XElement(ScriptTaskListElementName);
            // Build Script Task Enabled element and attribute
            XElement scriptTaskEnableElem = new XElement(ScriptTaskExecutionElementName);
            // Passing the bool itself makes LINQ to XML write lowercase true or false, whereas
            // task.Value.ToString() below writes True or False. Every reader compares
            // case-insensitively, so both forms load.
            scriptTaskEnableElem.Add(new XAttribute(EnabledAttributeName, ScriptTaskExecutionEnabled));
            masterElement.Add(scriptTaskEnableElem);

            foreach (KeyValuePair<string, bool> task in _taskList)
            {
                XElement taskElement = new XElement(ScriptTaskElementName);
                taskElement.Add(new XAttribute(TaskActiveAttributeName, task.Value.ToString()));
                taskElement.Add(new XAttribute(ScriptTaskPathAttributeName, task.Key));
                masterElement.Add(taskElement);
            }

            return masterElement;
        }

        private string AsXmlString()
        {
            // Because _version is static, setting the default here sets it for every other
            // instance too.
            if (string.IsNullOrEmpty(_version))
            {
                _version = "3.0";
            }

            try
            {
                XElement elemts = new XElement(ConfigElementName);

                elemts.Add(new XAttribute("version", _version));

                XElement datapipeElem = new XElement(DataPipeElementName);
                datapipeElem.Add(new XAttribute(EnabledAttributeName, _useLocalData.ToString()));
                // new XAttribute throws on a null value, so a null in this field, in the IPs, in
                // SpotSchedule or in either log server property makes the catch below return an
                // empty string.
                datapipeElem.Add(new XAttribute(ClientAttributeName, _clientIdentifier));

                XElement datapipe1Elem = new XElement(PrimaryDataPipeElementName);
                datapipeElem.Add(datapipe1Elem);
                datapipe1Elem.Add(new XAttribute(IPAttributeName, _primaryDataPipeServerIP));
                datapipe1Elem.Add(new XAttribute(PortAttributeName, _primaryDataPipeServerPort));

                XElement datapipe2Elem = new XElement(SecondaryDataPipeElementName);
                datapipe2Elem.Add(new XAttribute(EnabledAttributeName, _useSecondaryDatapipeServer));
                datapipe2Elem.Add(new XAttribute(IPAttributeName, _secondaryDataPipeServerIP));
                datapipe2Elem.Add(new XAttribute(PortAttributeName, _secondaryDataPipeServerPort));
                datapipeElem.Add(datapipe2Elem);

                elemts.Add(datapipeElem);

                // will always build a full set of scripttask data even if none is set to active.
                // in this way the client has full control over which scripttask to execute
                elemts.Add(ScriptTasksXml());

                elemts.Add(GetScheduledTransmission());

                XElement scheduleElem = new XElement(SpotScheduleElementName);
                scheduleElem.Add(new XAttribute(PathAttributeName, SpotSchedule));
                scheduleElem.Add(new XAttribute(SpotInterruptAttributeName, SpotInterruptMode.ToString()));
                elemts.Add(scheduleElem);

                XElement logServerConfig = new XElement(logServerConfigName);
                logServerConfig.Add(new XAttribute(logServerIdName, LogServerId));
                logServerConfig.Add(new XAttribute(PathAttributeName, LogServerConfigPath));

                elemts.Add(logServerConfig);

                XElement miscElement = new XElement(miscConfigName);
                miscElement.Add(new XAttribute(disconnectedWatermarkName, DisconnectedWaterMark));
                elemts.Add(miscElement);

                return elemts.ToString();
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        private void BuildFromString(string collectionXml)
        {
            // Cleared before the empty check, so a null or empty string yields an empty task list
            // while every other field keeps its value.
            _taskList.Clear();

            if (string.IsNullOrEmpty(collectionXml))
            {
                return;
            }

            try
            {
                // clear existing information
                LogServerId = string.Empty; LogServerConfigPath = string.Empty;

                // build elements from xml file
                XElement elemts = XElement.Parse(collectionXml);
                // The version is read before the root name is checked, so a bare scripttasklist
                // document with a version attribute also updates the shared _version.
                if (elemts.HasAttributes)
                {
                    XAttribute ver = elemts.Attribute("version");

                    if (ver != null)
                    {
                        _version = ver.Value;
                    }
                }

                if (elemts.Name != null)
                {
                    // A scripttasklist root updates only the task list and the execution flag,
                    // then returns before the per-element loop.
                    if (string.Compare(elemts.Name.ToString(), ScriptTaskListElementName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // special case where we are being sent task configuration data
                        ProcessTasksListInfo(elemts);
                        return;
                    }
                }

                // Element names match case-insensitively and unknown elements are ignored; a
                // repeated element is processed again in document order.
                foreach (XElement elem in elemts.Elements())
                {
                    if (elem.Name != null)
                    {
                        string name = elem.Name.ToString();
                        if (String.Compare(name, DataPipeElementName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ProcessDataPipeInfo(elem);
                        }
                        else if (String.Compare(name, ScriptTaskListElementName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Tasks are appended to the list cleared at the top of this method, so
                            // two scripttasklist elements combine their tasks.
                            ProcessTasksListInfo(elem);
                        }
                        else if (String.Compare(name, TransmissionElementName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ProccessTransmissionInfo(elem);
                        }
                        else if (String.Compare(name, SpotScheduleElementName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ProccessSpotScheduleInfo(elem);
                        }
                        else if (String.Compare(name, logServerConfigName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ProccessLogServerInfo(elem);
                        }
                        else if (String.Compare(name, miscConfigName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ProcessMiscInfo(elem);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds transmission, then scheduledtransmission with enabled, holding schedule and
        /// assigneditem, each with a path. SetAttributeValue drops an attribute whose value is
        /// null, which is how both transmission paths start and how ProccessTransmissionInfo leaves
        /// them when the input lacks a path.
        /// </summary>
        private XElement GetScheduledTransmission()
        {
            var masterElem = new XElement(TransmissionElementName);
            var transmissionElem = new XElement(ScheduledTransmissionElementName);
            // ToString writes True or False, which bool.TryParse in ProccessTransmissionInfo
            // accepts.
            transmissionElem.SetAttributeValue(EnabledAttributeName, UseScheduledTransmission.ToString());
            var scheduleElem = new XElement(ScheduleElementName);
            scheduleElem.SetAttributeValue(PathAttributeName, TransmissionSchedulePath);

            var assignedItemElem = new XElement(ScheduledAssignedItemElementName);

            assignedItemElem.SetAttributeValue(PathAttributeName, TransmissionAssignedPath);

            transmissionElem.Add(scheduleElem);
            transmissionElem.Add(assignedItemElem);
            masterElem.Add(transmissionElem);

            return masterElem;
        }

        /// <summary>
        /// Shared by both constructors. Script task execution starts on, the primary pipe gets the
        /// loopback address and port 9091, and the secondary port is 9091 with an empty IP. The
        /// transmission paths stay null.
        /// </summary>
        private void InitializeClientConfig()
        {
            ScriptTaskExecutionEnabled = true;

            PrimaryDataPipeServerIp = "127.0.0.1";
            PrimaryDataPipePort = 9091;

            SecondaryDataPipePort = 9091;

            UseScheduledTransmission = false;

            SpotSchedule = string.Empty;

            LogServerConfigPath = string.Empty;
            LogServerId = string.Empty;
            _disconnectedWaterMark = false;
        }

        private void ProccessLogServerInfo(XElement logServerData)
        {
            // Each attribute is copied only if present. BuildFromString has already reset both
            // values to empty, so a missing attribute ends as an empty string rather than a value
            // from an earlier parse.
            XAttribute currentAttribute = logServerData.Attribute(logServerIdName);

            if (currentAttribute != null)
            {
                LogServerId = currentAttribute.Value;
            }

            currentAttribute = logServerData.Attribute(PathAttributeName);

            if (currentAttribute != null)
            {
                LogServerConfigPath = currentAttribute.Value;
            }
        }

        private void ProcessMiscInfo(XElement miscInfo)
        {
            XAttribute currentAttribute = miscInfo.Attribute(disconnectedWatermarkName);

            if (currentAttribute != null)
            {
                // Anything but a case-insensitive "true", such as "1" or "yes", turns the
                // watermark off.
                DisconnectedWaterMark = currentAttribute.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        private void ProccessSpotScheduleInfo(XElement spotScheduleData)
        {
            XAttribute currentAttribute = spotScheduleData.Attribute(PathAttributeName);

            if (currentAttribute != null)
            {
                SpotSchedule = currentAttribute.Value;
            }

            currentAttribute = spotScheduleData.Attribute(SpotInterruptAttributeName);

            if (currentAttribute != null)
            {
                int mode = 0;
                // TryParse sets its out argument to 0 on failure, so a non-integer interrupt value
                // resets the mode to 0 rather than keeping the previous one.
                int.TryParse(currentAttribute.Value, out mode);

                SpotInterruptMode = mode;
            }
        }

        private void ProccessTransmissionInfo(XElement data)
        {
            // Only the first scheduledtransmission child is read; without one, none of the
            // transmission settings change.
            var transmissionElem = data.Element(ScheduledTransmissionElementName);
            if (transmissionElem != null)
            {
                XAttribute currentAttribute = transmissionElem.Attribute(EnabledAttributeName);

                if (currentAttribute != null)
                {
                    bool useScheduledTransmission;
                    // Unlike the other boolean readers, an unparseable value here keeps the
                    // previous setting instead of turning it off.
                    if (bool.TryParse(currentAttribute.Value, out useScheduledTransmission))
                    {
                        UseScheduledTransmission = useScheduledTransmission;
                    }
                }
                foreach (var transmissionData in transmissionElem.Elements())
                {
                    var name = transmissionData.Name.ToString();
                    if (string.Compare(name, ScheduleElementName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The extractor returns null for a missing path attribute, so a schedule
                        // element without a path clears the stored path, while a missing schedule
                        // element leaves it unchanged.
                        TransmissionSchedulePath = _stringValueExtractor(transmissionData.Attribute(PathAttributeName));
                    }
                    else if (string.Compare(name, ScheduledAssignedItemElementName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        TransmissionAssignedPath = _stringValueExtractor(transmissionData.Attribute(PathAttributeName));
                    }
                }
            }
        }

        private void ProcessDataPipeInfo(XElement data)
        {
            // A datapipe element with no child elements is ignored entirely, including its enabled
            // and client attributes.
            if (!data.HasElements)
            {
                return;
            }

            if (String.Compare(data.Name.ToString(), DataPipeElementName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            XAttribute currentAttribute = data.Attribute(EnabledAttributeName);

            if (currentAttribute != null)
            {
                // Anything other than a case-insensitive "true" disables local data.
                _useLocalData = String.Compare(currentAttribute.Value, "true", StringComparison.OrdinalIgnoreCase) == 0;
            }

            currentAttribute = data.Attribute(ClientAttributeName);

            if (currentAttribute != null)
            {
                _clientIdentifier = currentAttribute.Value;
            }

            foreach (var elem in data.Elements())
            {
                if (elem.Name != null)
                {
                    if (string.Compare(elem.Name.ToString(), PrimaryDataPipeElementName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        currentAttribute = elem.Attribute(IPAttributeName);

                        if (currentAttribute != null)
                        {
                            _primaryDataPipeServerIP = currentAttribute.Value;
                        }

                        currentAttribute = elem.Attribute(PortAttributeName);

                        if (currentAttribute != null)
                        {
                            // The field itself is the out argument, so an unparseable port stores
                            // 0, not the 9091 default.
                            int.TryParse(currentAttribute.Value, out _primaryDataPipeServerPort);
                        }
                    }
                    else if (string.Compare(elem.Name.ToString(), SecondaryDataPipeElementName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        currentAttribute = elem.Attribute(EnabledAttributeName);

                        if (currentAttribute != null)
                        {
                            _useSecondaryDatapipeServer = String.Compare(currentAttribute.Value, "true", StringComparison.OrdinalIgnoreCase) == 0;
                        }

                        currentAttribute = elem.Attribute(IPAttributeName);

                        if (currentAttribute != null)
                        {
                            _secondaryDataPipeServerIP = currentAttribute.Value;
                        }

                        currentAttribute = elem.Attribute(PortAttributeName);

                        if (currentAttribute != null)
                        {
                            // Same rule as the primary port: unparseable text stores 0.
                            int.TryParse(currentAttribute.Value, out _secondaryDataPipeServerPort);
                        }
                    }
                }
            }
        }

        private void ProcessTasksListInfo(XElement data)
        {
            if (!data.HasElements)
            {
                return;
            }

            foreach (var elem in data.Elements())
            {
                if (elem.Name != null)
                {
                    XAttribute currentAttribute = elem.Attribute(EnabledAttributeName);
                    // The execution flag comes only from a scripttaskexecution element that
                    // carries enabled. Any other element, including a scripttaskexecution without
                    // enabled, is treated as a task and skipped unless it has a path or script
                    // attribute.
                    if (currentAttribute != null && String.Compare(elem.Name.ToString(), ScriptTaskExecutionElementName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // retrieve script task execution enabled status.
                        ScriptTaskExecutionEnabled = String.Compare(currentAttribute.Value, "true", StringComparison.OrdinalIgnoreCase) == 0;
                    }
                    else
                    {
                        string taskName = string.Empty;
                        bool enabled = false; //default state is false

                        currentAttribute = elem.Attribute(ScriptTaskPathAttributeName);

                        if (currentAttribute == null) // default to legacy name
                        {
                            currentAttribute = elem.Attribute(ScriptTaskScriptAttributeName);
                        }

                        if (currentAttribute != null)
                        {
                            taskName = currentAttribute.Value;

                            currentAttribute = elem.Attribute(TaskActiveAttributeName);

                            if (currentAttribute != null)
                            {
                                // A task with no active attribute, or with anything other than a
                                // case-insensitive "true", is stored disabled.
                                enabled = string.Compare(currentAttribute.Value, "true", StringComparison.OrdinalIgnoreCase) == 0;
                            }
                        }

                        if (!String.IsNullOrEmpty(taskName))
                        {
                            // Add throws on a task name already in the list; BuildFromString's
                            // empty catch then abandons the remaining elements.
                            _taskList.Add(taskName, enabled);
                        }
                    }
                }
            }
        }

        #endregion private

        #endregion methods

        #region internal

        /// <summary>
        /// Maps each task name to its active flag. It is readonly, so the same instance is cleared
        /// and refilled across parses, and a reference obtained from Tasks keeps seeing current
        /// contents.
        /// </summary>
        private readonly Dictionary<string, bool> _taskList = new Dictionary<string, bool>();

        private string _clientIdentifier = string.Empty;
        private bool _useLocalData;

        // default to local server.
        private string _primaryDataPipeServerIP = "127.0.0.1";
        private int _primaryDataPipeServerPort = 9091;

        private bool _useSecondaryDatapipeServer;

        // default to empty.
        private string _secondaryDataPipeServerIP = String.Empty;
        private int _secondaryDataPipeServerPort = 9091;

        // default to empty.
        private string _logServerConfigPath = String.Empty;
        // default to empty string.
        private string _logServerId = String.Empty;

        private bool _disconnectedWaterMark;
        /// <summary>
        /// Returns null rather than an empty string for a missing attribute, which lets
        /// GetScheduledTransmission omit that attribute on output.
        /// </summary>
        private Func<XAttribute, string> _stringValueExtractor = (attribute) =>
        {
            string result = null;
            if (attribute != null)
            {
                result = attribute.Value;
            }
            return result;
        };
        #endregion internal
    }
}
