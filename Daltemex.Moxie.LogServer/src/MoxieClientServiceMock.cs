using System;
using Daltemex.Moxie.LogServer.Moxie;


namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// A mock of the Moxie client service that does nothing
    /// </summary>
    public class MoxieClientServiceMock : IMoxieClientService
    {
        public void Startup()
        {
        }

        public void Shutdown()
        {
        }

        public bool Modified()
        {
            // Always reports a modification.
            return true;
        }

        #region IMoxieClientService Members

        /// <summary>
        /// Does nothing in this mock
        /// </summary>
        /// <param name="content">requester information</param>
        public void SendRequesterInfo(string content)
        {
        }


        public string LoggingConfigurationValue
        {
            get
            {
                // The mock never carries a logging configuration.
                return string.Empty;
            }
        }

        /// <summary>
        /// These events are never raised by the mock, so subscribers are never called.
        /// </summary>
        public event EventHandler RequestInfoReceived;

        public event EventHandler LoggingConfigurationValueChanged;

        #endregion

        public void UpdateConfiguration(string newConfig)
        {
        }
    }
}
