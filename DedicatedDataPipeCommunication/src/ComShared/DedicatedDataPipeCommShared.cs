using System;
using System.ServiceModel;

namespace DedicatedDataPipeCommunication.ComShared
{
    /// <summary>
    /// Checks and ends the channel objects both sides hold for the other side.
    /// </summary>
    public static class DedicatedDataPipeCommShared
    {
        /// <summary>
        /// True when the object is a communication channel that is open.
        /// </summary>
        public static bool ChannelVerifier(object channel)
        {
            var communicationObject = channel as ICommunicationObject;
            return communicationObject != null && communicationObject.State == CommunicationState.Opened;
        }

        /// <summary>
        /// Aborts the channel at once; objects that are no channel are left alone.
        /// </summary>
        public static void AbortCommunicationChannel(object channel)
        {
            var communicationObject = channel as ICommunicationObject;
            if (communicationObject == null)
            {
                return;
            }

            try
            {
                communicationObject.Abort();
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.TraceWarning("AbortCommunicationChannel {0}", exception);
            }
        }
    }
}
