using System.Runtime.CompilerServices;

// The message pump (MessageHandler<T>, IMessagePump<T>, IPrioritizedMessageQueue<T>) is internal
// but driven by the client (037, with its TransportClientResponseHandler in this namespace) and the
// server (047).
[assembly: InternalsVisibleTo("DedicatedDataPipeClient")]
[assembly: InternalsVisibleTo("DedicatedDataPipeServer")]
[assembly: InternalsVisibleTo("DedicatedDataPipeCommon.Tests")]
