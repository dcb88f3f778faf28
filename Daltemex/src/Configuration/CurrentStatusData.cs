/*
 * Captures one status report: a message, UTC and local timestamps, the local data pipe server id
 * and connection state, a dedicated data pipe state and per-task statuses. The string constructor
 * uses IsXmlStatus to choose between the XML form, handled by BuildFromString, and the older
 * one-line form, handled by BuildFromOldStyleStatus. Both start from current timestamps, overwrite
 * only what they manage to parse and swallow errors. Value serializes the fields back into the
 * short-named XML that BuildFromString reads, and AreEqual compares two reports field by field.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Configuration
{
    public class CurrentStatusData
    {
        private const string LocalDataPipeConnectedStatusAttributeName = "con";
        private const string DedicatedDataPipeConnectedStatusAttributeName = "dd";
        private const string LocalDataPipeElementName = "ld";
        private const string LocalDataPipeServerAttributeName = "svr";
        private const string LocalStatusTime = "l";
        private const string PlayerStatusElementName = "ps";
        private const string RootElementName = "s";
        private const string RootTaskStatus = "tasks";
        private const string TaskStatus = "ts";
        private const string TaskStatusId = "tid";
        private const string TaskStatusMsg = "tst";
        private const string UtcStatusTime = "t";

        private int _localDataPipeConnectionStatus;
        private int _localDataPipeServerId;

        private DateTime _localTime;
        private string _message;

        private DateTime _utcTime;

        #region constructors

        /// <summary>
        /// constructor
        /// </summary>
        public CurrentStatusData()
        {
            UpdateTimeStamp();

            CurrentTasksStatus = new TaskCurrentStatusData();

            // 2 is the starting dedicated state; only a parsed dd attribute replaces it.
            DedicatedDataPipeConnectionStatus = 2;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public CurrentStatusData(string statusStr)
        {
            // Timestamps start at the current time, so any that parsing fails to read stay at
            // construction time. statusStr must not be null, because IsXmlStatus calls Contains on
            // it.
            UpdateTimeStamp();

            CurrentTasksStatus = new TaskCurrentStatusData();

            DedicatedDataPipeConnectionStatus = 2;

            // determine if the message is xml formatted or a pre 3.1 message.
            if (IsXmlStatus(statusStr))
            {
                // build XML string
                BuildFromString(statusStr);
            }
            else
            {
                // build status from single line string.
                BuildFromOldStyleStatus(statusStr);
            }
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// The current state of script tasks
        /// </summary>
        public TaskCurrentStatusData CurrentTasksStatus { get; set; }

        /// <summary>
        /// Daltemex.Client.DedicateDataService.DataPipeConnectionState state
        /// </summary>
        public int DedicatedDataPipeConnectionStatus { get; set; }

        public int LocalDataPipeconnectionStatus
        {
            get { return _localDataPipeConnectionStatus; }
            set { _localDataPipeConnectionStatus = value; }
        }

        public int LocalDataPipeServerId
        {
            get { return _localDataPipeServerId; }
            set { _localDataPipeServerId = value; }
        }

        /// <summary>
        /// time of last status message
        /// </summary>
        public DateTime LocalTime
        {
            get { return _localTime; }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                // The timestamps are refreshed before the message is stored, so assigning a
                // message also stamps it with the current time.
                UpdateTimeStamp();
                _message = value;
            }
        }

        /// <summary>
        /// UtcTime date time
        /// </summary>
        public DateTime UtcLocalTimeStamp
        {
            // Converts the stored value on each read; DateTime.ToLocalTime treats a value of
            // unspecified kind as UTC.
            get { return _utcTime.ToLocalTime(); }
        }

        /// <summary>
        /// Returns Current Data Pipe settings as part of an Xml formatted string
        /// </summary>
        public string Value
        {
            get
            {
                return AsXmlString();
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Sets both times from the clock; the constructors and the Message setter call it.
        /// </summary>
        public void UpdateTimeStamp()
        {
            _utcTime = DateTime.UtcNow;
            _localTime = DateTime.Now;
        }

        #region public

        /// <summary>
        /// Both arguments must be non-null. Messages are compared with culture-sensitive
        /// string.Compare and timestamps to the tick; LocalTime and task statuses are not compared.
        /// A report parsed from another's Value usually differs in time, because that XML keeps
        /// only whole seconds.
        /// </summary>
        public static bool AreEqual(CurrentStatusData oldStatus, CurrentStatusData newStatus)
        {
            if (string.Compare(oldStatus.Message, newStatus.Message) != 0)
            {
                return false;
            }

            if (oldStatus.UtcLocalTimeStamp != newStatus.UtcLocalTimeStamp)
            {
                return false;
            }

            if (oldStatus.LocalDataPipeServerId != newStatus.LocalDataPipeServerId)
            {
                return false;
            }

            if (oldStatus.LocalDataPipeconnectionStatus != newStatus.LocalDataPipeconnectionStatus)
            {
                return false;
            }

            if (oldStatus.DedicatedDataPipeConnectionStatus != newStatus.DedicatedDataPipeConnectionStatus)
            {
                return false;
            }

            return true;
        }

        #endregion public

        #region private

        private string AsXmlString()
        {
            XElement elemts = new XElement(RootElementName);
            // UTC is written to the second and local time only to the minute. Parsing this output
            // back therefore drops fractions of a second, and for LocalTime the seconds as well.
            elemts.Add(new XAttribute(UtcStatusTime, _utcTime.ToString("yyyy-MM-dd HH:mm:ss")));
            elemts.Add(new XAttribute(LocalStatusTime, _localTime.ToString("yyyy-MM-dd HH:mm")));

            XElement message = new XElement(PlayerStatusElementName);
            // A null message is written as an empty ps element, which BuildFromString reads back
            // as an empty string rather than null.
            message.Value = _message ?? String.Empty;
            elemts.Add(message);

            XElement datapipeElem = new XElement(LocalDataPipeElementName);
            datapipeElem.Add(new XAttribute(LocalDataPipeServerAttributeName, _localDataPipeServerId));
            datapipeElem.Add(new XAttribute(LocalDataPipeConnectedStatusAttributeName, _localDataPipeConnectionStatus));
            datapipeElem.Add(new XAttribute(DedicatedDataPipeConnectedStatusAttributeName, DedicatedDataPipeConnectionStatus));
            elemts.Add(datapipeElem);

            // The tasks element is omitted when there are no task statuses, so parsing this output
            // keeps the empty TaskCurrentStatusData made in the constructor.
            if (CurrentTasksStatus != null && CurrentTasksStatus.TaskStatusCollection.Count > 0)
            {
                elemts.Add(CurrentTasksStatus.Value);
            }

            return elemts.ToString();
        }

        /// <summary>
        /// Build the status from an older (pre 3.1) one line string type message,
        /// where a "yyyy-MM-dd HH:mm:ss" date-time is followed by "UTC" and the message.
        /// </summary>
        /// <param name="statusStr"></param>
        private void BuildFromOldStyleStatus(string statusStr)
        {
            //pre v3.1 message format contains "UTC" and it follows a date-time string
            if (statusStr.Contains("UTC"))
            {
                // Assumes a 19-character date plus a space precedes "UTC". At most the 20
                // characters just before "UTC" are taken.
                int utcIndex = statusStr.IndexOf("UTC", System.StringComparison.Ordinal);
                // Example: with a 19-character timestamp, a space and "UTC" at index 20, this is
                // Substring(0, 20), which Trim reduces to the timestamp. With "UTC" at index 5 it
                // is Substring(0, 5).
                string datetime = statusStr.Substring(Math.Max(0, utcIndex - 20), Math.Min(utcIndex, 20)).Trim();

                // the datetime must equal "2011-02-28 17:50:25" that is 19 characters long.
                // if it still contains 'UTC', we must trim this otherwise the tryparse below does not work.
                if (datetime.Contains("UTC"))
                {
                    datetime = datetime.Substring(0, datetime.IndexOf("UTC", System.StringComparison.OrdinalIgnoreCase)).Trim();
                }

                // The message starts four characters after "UTC", skipping it and one separator:
                // with "UTC" at index 20, the message begins at index 24. If nothing follows
                // "UTC", Substring throws, the catch runs and the message stays unset. Input
                // without "UTC" sets nothing at all.
                try
                {
                    // build date from string

                    DateTime localdate;
                    // AssumeUniversal with AdjustToUniversal reads the zone-less text as UTC. If
                    // parsing fails, _utcTime keeps its construction time and the message is still
                    // extracted.
                    if (DateTime.TryParseExact(
                        datetime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                        out localdate))
                    {
                        // update date to CurrentStatusData formated variable
                        _utcTime = localdate;
                    }
                    // strip off the date , leaving only the message
                    _message = statusStr.Substring(statusStr.IndexOf("UTC", System.StringComparison.OrdinalIgnoreCase) + 4);
                }
                catch (Exception)
                {
                }
            }
        }

        private void BuildFromString(string xmlData)
        {
            // Null or empty input leaves the constructor defaults.
            if (String.IsNullOrEmpty(xmlData))
            {
                // do nothing
                return;
            }

            try
            {
                XElement elemts = XElement.Parse(xmlData);

                if (elemts.Name != null)
                {
                    // Only a root named s, in any case, is read; any other root leaves every field
                    // at its default.
                    if (String.Compare(elemts.Name.ToString(), RootElementName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        XAttribute time = elemts.Attribute(UtcStatusTime);

                        DateTime dateTime;
                        // A missing t attribute, or one not in the seconds format AsXmlString
                        // writes, leaves _utcTime at construction time.
                        if (time != null && DateTime.TryParseExact(
                            time.Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal,
                            out dateTime))
                        {
                            // we received universal time.
                            _utcTime = dateTime;
                        }

                        time = elemts.Attribute(LocalStatusTime);

                        // l is read with minute precision as local time, matching what AsXmlString
                        // writes.
                        if (time != null && DateTime.TryParseExact(
                            time.Value, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal,
                            out dateTime))
                        {
                            _localTime = dateTime;
                        }

                        foreach (XElement element in elemts.Elements())
                        {
                            if (element.Name != null)
                            {
                                if ((String.Compare(element.Name.ToString(), PlayerStatusElementName, StringComparison.OrdinalIgnoreCase) == 0))
                                {
                                    // this is the previous status message, where we will extract the current status.
                                    _message = element.Value;
                                }
                                else if (String.Compare(element.Name.ToString(), LocalDataPipeElementName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    ProcessLocalDataInfo(element);
                                }
                                else if (string.Compare(element.Name.ToString(), RootTaskStatus, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // Each tasks element replaces CurrentTasksStatus wholesale, so
                                    // only the last one in the document survives.
                                    CurrentTasksStatus = new TaskCurrentStatusData(element);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Determine if the message given in the constructor was in xml format or an old one line status message
        /// </summary>
        private bool IsXmlStatus(string xmlData)
        {
            // A plain ordinal substring test: any text containing "<s" anywhere goes to
            // BuildFromString. If that text is not valid XML, the parse fails and only the
            // defaults remain.
            return xmlData.Contains("<s");
        }

        private void ProcessLocalDataInfo(XElement data)
        {
            // An ld element without attributes changes nothing.
            if (!data.HasAttributes)
            {
                return;
            }

            if (String.Compare(data.Name.ToString(), LocalDataPipeElementName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            XAttribute currentAttribute = data.Attribute(LocalDataPipeServerAttributeName);

            if (currentAttribute != null)
            {
                int serverId = 0;

                // TryParse stores 0 on failure, so unparseable ids and states become 0; for dd,
                // this replaces the starting value 2.
                int.TryParse(currentAttribute.Value, out serverId);

                _localDataPipeServerId = serverId;
            }

            currentAttribute = data.Attribute(LocalDataPipeConnectedStatusAttributeName);

            if (currentAttribute != null)
            {
                int connectionStatus = 0;
                int.TryParse(currentAttribute.Value, out connectionStatus);

                _localDataPipeConnectionStatus = connectionStatus;
            }

            currentAttribute = data.Attribute(DedicatedDataPipeConnectedStatusAttributeName);

            if (currentAttribute != null)
            {
                int connectionStatus = 0;
                int.TryParse(currentAttribute.Value, out connectionStatus);

                DedicatedDataPipeConnectionStatus = connectionStatus;
            }
        }

        #endregion private

        #endregion methods
    }
}
