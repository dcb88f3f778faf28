/*
 * Validates a content log: Id, Source and IncidentDateTime must be set, LogType must be non-blank,
 * and Duration, if set, must not be negative. Source checks come from a new
 * ContentLogSourceValidator and are added to the same error list.
 */
namespace Daltemex.Moxie.ContentLogging
{
	using System;
	using System.Collections.Generic;

	public class ContentLogValidator : IContentLogValidator
	{
		public bool IsValid(IContentLog contentLog, out string[] errors)
		{
			if (contentLog == null)
			{
				throw new ArgumentNullException("contentLog");
			}

			List<string> errorList = new List<string>();
			bool isValid = true;

            if (!contentLog.Id.HasValue)
			{
                errorList.Add("Id is null.");
				isValid = false;
			}

			if (contentLog.Source == null)
			{
				errorList.Add("Source is null or empty.");
				isValid = false;
			}
			else
			{
				// A null source adds only the single Source message. A present source adds each of
				// its own messages, e.g. a blank UserName and a blank ComputerName add two.
				ContentLogSourceValidator sourceValidator = new ContentLogSourceValidator();
				string[] sourceErrors;
				if (!sourceValidator.IsValid(contentLog.Source, out sourceErrors))
				{
					errorList.AddRange(sourceErrors);
					isValid = false;
				}
			}

			if (string.IsNullOrWhiteSpace(contentLog.LogType))
			{
				errorList.Add("LogType is null or empty.");
				isValid = false;
			}

			if (!contentLog.IncidentDateTime.HasValue)
			{
				errorList.Add("IncidentDateTime is null.");
				isValid = false;
			}

			// A missing Duration passes, and so does TimeSpan.Zero; only a negative tick count
			// fails.
			if (contentLog.Duration.HasValue)
			{
				if (contentLog.Duration.Value.Ticks < 0)
				{
					errorList.Add("Duration is less than zero.");
					isValid = false;
				}
			}

			errors = errorList.ToArray();
			return isValid;
		}
	}
}
