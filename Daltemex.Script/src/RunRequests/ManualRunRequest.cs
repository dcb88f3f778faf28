using System;
using System.Globalization;
using System.Xml.Linq;

namespace Daltemex.Script.RunRequests
{
    /// <summary>
    /// A request, left in the script engine's RunRequests folder, to run one script task now:
    /// the task's path (EventName), the item whose change it stands for, and when it was made.
    /// </summary>
    public class ManualRunRequest
    {
        public string EventName { get; set; }

        public string ChangedItemLocator { get; set; }

        public DateTime? RequestDateTime { get; set; }
    }

    /// <summary>
    /// Reads the XML of a manual run request:
    /// &lt;ManualRunRequest&gt;&lt;EventName/&gt;&lt;ChangedItemLocator/&gt;&lt;RequestDateTime/&gt;&lt;/ManualRunRequest&gt;.
    /// </summary>
    public static class ManualRunRequestProcessor
    {
        public static ManualRunRequest GetManualRunRequest(string contents)
        {
            var request = new ManualRunRequest();
            RefreshManualRunRequest(contents, request);
            return request;
        }

        /// <exception cref="System.Xml.XmlException">The text is not XML.</exception>
        public static void RefreshManualRunRequest(string contents, ManualRunRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            var root = XElement.Parse(contents);
            request.EventName = (string)root.Element("EventName");
            request.ChangedItemLocator = (string)root.Element("ChangedItemLocator");
            DateTime requestDateTime;
            var text = (string)root.Element("RequestDateTime");
            request.RequestDateTime = text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out requestDateTime)
                ? requestDateTime : null;
        }
    }
}
