using System;

namespace Daltemex.Common
{
    /// <summary>
    ///     Contains all data necessary to provide details on a communications failure to the
    ///     logging server.
    /// </summary>
    public class LogListStructure
    {
        /// <summary>
        /// Times are held as strings; this class neither parses them nor checks their format.
        /// </summary>
        private string _IncidentDateTime;
        private string _ReceivedIncidentDateTime;
        private LogSender _Sender;
        private string _LogType;
        private string _EventText;
        private string _PlayerMetadataText;
        private string _XmlDefinition;
        /// <summary>
        ///     When event occured.
        /// </summary>
        public string IncidentDateTime
        {
            get { return _IncidentDateTime; }
            set { _IncidentDateTime = value; }
        }

        /// <summary>
        ///     This property is used when LogHistory is going to be shown for a time period.
        ///     This date gets set as a local date.
        /// </summary>
        public string ReceivedIncidentDateTime
        {
            get { return _ReceivedIncidentDateTime; }
            set { _ReceivedIncidentDateTime = value; }
        }
        /// <summary>
        ///     When event occured.
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        ///     When event occured.
        /// </summary>
        public string EndTime { get; set; }
        /// <summary>
        ///     When event occured.
        /// </summary>
        public string Duration { get; set; }
        /// <summary>
        ///     Provides some information about the type of machine and/or the particular
        ///     device.  The information that may be present includes the device ID and
        ///     name, if applicable, and the type of machine and some descriptive
        ///     hardware information.
        /// </summary>
        public LogSender Sender
        {
            get { return _Sender; }
            set { _Sender = value; }
        }
        /// <summary>
        ///     This provides a general category for the event that covers the "where"
        ///     part of "what", "where" and "why".
        /// </summary>
        public string LogType
        {
            get { return _LogType; }
            set { _LogType = value; }
        }

        /// <summary>
        ///     Replaced by <see cref="DynamicValuesXml"/>
        ///     This contains optional metadata about the event.
        /// </summary>
        [Obsolete("Replaced by DynamicValuesXml")]
        public string EventText
        {
            get { return _EventText; }
            set { _EventText = value; }
        }
 
        /// <summary>
        ///     Replaced by <see cref="ApplicationMetaDataXml"/>
        ///     This contains the variable, non-event specific metadata used in the  
        ///     logging process.
        /// </summary>
        [Obsolete("Replaced by ApplicationMetaDataXml")]
        public string PlayerMetadataText
        {
            get { return _PlayerMetadataText; }
            set { _PlayerMetadataText = value; }
        }

        /// <summary>
        ///     Event specific values that could be dynamic in nature
        /// </summary>
        public string DynamicValuesXml { get; set; }
        /// <summary>
        ///     This contains event specific metadata. This metadata is static and is
        ///     useful for slicing and dicing the Logs table by any of the data columns that
        ///     were added in the <see cref="LogType"/>. More information on this will
        ///     be provided in a block below this table.
        /// </summary>
        public string MetaDataXml { get; set; }
        /// <summary>
        ///     Application details at the time of error occuring.
        /// </summary>
        public string ApplicationMetaDataXml { get; set; }

        /// <summary>
        /// The XmlDefinition is the new way to post logging information to the LoggingServer, 
        /// it removes the need for an additional database transaction on the server.
        /// NOTE. The ApplicationMetaDataXml and MetaDataXml properties are now included in this definition
        /// </summary>
        public string XmlDefinition
        {
            get { return _XmlDefinition; }
            set
            {
                // Null is stored as an empty string, so XmlDefinition never returns null; the
                // other string properties keep null as given.
                if (value != null)
                    _XmlDefinition = value;
                else
                    _XmlDefinition = string.Empty;
            }
        }

        /// <summary>
        /// A way for the server to send back a notification to the logging client that the data is
        /// saved succesfully and they can remove the log from their internal queue
        /// </summary>
        public string ResultGuid { get; set; }

        /// <summary>
        /// Every string starts empty and Sender starts as a new LogSender, so a fresh instance has
        /// no null members until a caller assigns one. ResultGuid stays empty until a value is set.
        /// </summary>
        public LogListStructure()
        {
            _Sender = new LogSender();
            _LogType = string.Empty;
            // The obsolete properties also start empty, so code still reading EventText or
            // PlayerMetadataText gets an empty string rather than null.
            _EventText = string.Empty;
            _PlayerMetadataText = string.Empty;
            DynamicValuesXml = string.Empty;
            MetaDataXml = string.Empty;
            ApplicationMetaDataXml = string.Empty;

            _IncidentDateTime = string.Empty;
            _ReceivedIncidentDateTime = string.Empty;

            // StartTime, EndTime and Duration are independent; Duration is not computed from the
            // other two here.
            StartTime = string.Empty;
            EndTime = string.Empty;
            Duration = string.Empty;
            // Set through the field; the setter would give the same empty result.
            _XmlDefinition = string.Empty;
            ResultGuid = string.Empty;
        }
    }

}
