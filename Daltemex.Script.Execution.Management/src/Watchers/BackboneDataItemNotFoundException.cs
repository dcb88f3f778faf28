/*
 * Reports a backbone location that could not be found; Locator holds the failing path only when
 * the two-argument constructor is used and is null otherwise.
 */
using System;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public class BackboneDataItemNotFoundException : Exception
	{
		private string _Locator;
		public BackboneDataItemNotFoundException()
			: base()
		{}

		public BackboneDataItemNotFoundException(string message)
			: base(message)
		{}

		public BackboneDataItemNotFoundException(string message, string locator)
			: this(message)
		{
			_Locator = locator;
		}

		public string Locator
		{
			get { return _Locator; }
			private set { _Locator = value; }
		}
	}
}
