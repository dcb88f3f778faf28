/*
 * Checks that a log source has a non-blank application name, application instance name, computer
 * name and user name (whitespace-only counts as blank), adding one message for each failed check.
 */
namespace Daltemex.Moxie.ContentLogging
{
	using System;
	using System.Collections.Generic;

	using Common.Validation;

	public class ContentLogSourceValidator : IContentLogSourceValidator
	{
		/// <summary>
		/// Throws on a null source. Otherwise all four checks run, so errors lists every failure in
		/// check order, and it is an empty array, not null, when the result is true.
		/// </summary>
		public bool IsValid(IContentLogSource obj, out string[] errors)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			List<string> errorList = new List<string>();
			bool isValid = true;

			if (string.IsNullOrWhiteSpace(obj.ApplicationName))
			{
				errorList.Add("ApplicationName is null or empty.");
				isValid = false;
			}

			if (string.IsNullOrWhiteSpace(obj.ApplicationInstanceName))
			{
				errorList.Add("ApplicationInstanceName is null or empty.");
				isValid = false;
			}

			if (string.IsNullOrWhiteSpace(obj.ComputerName))
			{
				errorList.Add("Source ComputerName is null or empty.");
				isValid = false;
			}

			if (string.IsNullOrWhiteSpace(obj.UserName))
			{
				errorList.Add("Source UserName is null or empty.");
				isValid = false;
			}

			errors = errorList.ToArray();
			return isValid;
		}
	}
}
