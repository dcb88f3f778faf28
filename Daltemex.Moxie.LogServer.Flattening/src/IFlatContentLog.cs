/*
 * Describes one content log as flat columns: timing values, six source identity strings with one
 * source hash, a log type, and three XML payloads, each with its own hash. Only the incident time
 * is required; the other times and the duration may be null.
 */
using System;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.LogServer.Flattening.Hashing;

namespace Daltemex.Moxie.LogServer.Flattening
{
	/// <summary>
	/// A flattened version of <see cref="IContentLog"/>. Database or app friendly.
	/// </summary>
	public interface IFlatContentLog
	{
		Guid Guid { get; }
		DateTime IncidentDateTime { get; }
		DateTime? LoggedDateTime { get; }
		DateTime? StartDateTime { get; }
		DateTime? EndDateTime { get; }
		TimeSpan? Duration { get; }

		string Forest { get; }
		string Domain { get; }
		string ComputerName { get; }
		string ApplicationName { get; }
		string ApplicationInstanceName { get; }
		string LoggedUserName { get; }

		// Source info.
		byte[] SourceHash { get; }

		string LogType { get; }

		// Dynamic properties.
		string DynamicValueXml { get; }
		byte[] DynamicValueHash { get; }
		string ApplicationMetaDataXml { get; }
		byte[] ApplicationMetaDataHash { get; }
		string ItemMetaDataXml { get; }
		byte[] ItemMetaDataHash { get; }
	}
}
