/*
 * Internal contract supplying the current server endpoint config and an event raised when it
 * changes.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    internal interface ICommunicationLoggerServerConfigProvider
    {
        ICommunicationLoggerServerEndPointConfig CurrentEndPointConfig { get; }

        event EventHandler<EventArgs> ConfigurationChanged;
    }
}
