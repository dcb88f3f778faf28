using System;
using System.ServiceModel;

namespace Daltemex.ErrorHandling.Common
{
    /// <summary>
    /// Client for interacting with the error handling service
    /// </summary>
    /// <remarks>
    /// Using ClientBase is recommended here as it provides defaults for most aspects
    /// of the clients.
    /// </remarks>
    public class IncidentReportClient : ClientBase<IIncidentReporter>, IIncidentReporter
    {
        /// <summary>
        /// Creates a client and initializes the RemoteAdderss
        /// </summary>
        public IncidentReportClient(Uri remoteAddress)
            : base(new BasicHttpBinding(BasicHttpSecurityMode.None),
            new EndpointAddress(remoteAddress))
        {
        }

        #region IIncidentReporter Members

        public IncidentReport ReportIncident(Incident incident)
        {
            return Channel.ReportIncident(incident);
        }

        #endregion

        #region IIncidentReporter Members


        public void UpdateIncidentCountsUpdatedYesterday()
        {
            // Each call goes through the ClientBase channel, which opens on first use. A faulted
            // channel has to be replaced by a new client.
            Channel.UpdateIncidentCountsUpdatedYesterday();
        }

        public void UpdateAllIncidentCounts()
        {
            Channel.UpdateAllIncidentCounts();
        }

        #endregion
    }

    /// <summary>
    /// Type: Service Contract
    /// Represents the contract for sending error incidents from client applications to ErrorHandlingService.
    /// </summary>
	[ServiceContract]
    public interface IIncidentReporter : IDisposable
    {
        /// <summary>
        /// Reports the incident to the Error handling service.
        /// </summary>
        /// <param name="incident"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(IncidentProcessingFault))]
        IncidentReport ReportIncident(Incident incident);

        /// <summary>
        /// Takes and returns nothing. The caller only asks the service to refresh its counts and
        /// gets no figures back.
        /// </summary>
        [OperationContract]
        void UpdateIncidentCountsUpdatedYesterday();

        /// <summary>
        /// Refreshes every incident count, not only the ones limited to the previous day.
        /// </summary>
        [OperationContract]

        void UpdateAllIncidentCounts();

    }
}
