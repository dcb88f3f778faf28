/*
 * Contract for a client service that starts and stops, exposes a logging configuration string with
 * a change event, signals received requests and accepts new configuration text.
 */
using System;

namespace Daltemex.Moxie.LogServer.Moxie
{
    public interface IMoxieClientService
    {
        void Startup();

        void Shutdown();

        bool Modified();

        void SendRequesterInfo(string content);

        string LoggingConfigurationValue { get; }

        event EventHandler RequestInfoReceived;

        event EventHandler LoggingConfigurationValueChanged;

        void UpdateConfiguration(string newConfig);
    }
}
