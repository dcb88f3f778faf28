/*
 * Describes a content log: a nullable id and times, a source, a log type, and three
 * change-notifying key/value collections with no setters, so callers edit them in place.
 */
namespace Daltemex.Moxie.ContentLogging
{
	using System;
	using System.ComponentModel;

	public interface IContentLog : INotifyPropertyChanged
	{
		Guid? Id { get; set; }
		IContentLogSource Source { get; set; }
		string LogType { get; set; }
		DateTime? IncidentDateTime { get; set; }
		DateTime? LoggedDateTime { get; set; }
		DateTime? StartDateTime { get; set; }
		DateTime? EndDateTime { get; set; }
		Nullable<TimeSpan> Duration { get; set; }
		IContentLogKeyValuePairCollection Metadata { get; }
		IContentLogKeyValuePairCollection ApplicationMetadata { get; }
		IContentLogKeyValuePairCollection DynamicValues { get; }
	}
}
