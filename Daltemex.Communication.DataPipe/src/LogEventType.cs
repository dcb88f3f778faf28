/*
 * Severity of a DPClientLogEvent: Critical or Information.
 */
namespace Daltemex.Communication.DataPipe
{
	public enum LogEventType
	{
		Critical,
		Information,
	}
}
