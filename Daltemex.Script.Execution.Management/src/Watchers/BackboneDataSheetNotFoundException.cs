/*
 * Thrown when a sheet item has no sheet value; it derives from BackboneDataItemNotFoundException
 * and so carries the same Locator.
 */
namespace Daltemex.Script.Execution.Management.Watchers
{
	public class BackboneDataSheetNotFoundException : BackboneDataItemNotFoundException
	{
		public BackboneDataSheetNotFoundException()
			: base()
		{}

		public BackboneDataSheetNotFoundException(string message)
			: base(message)
		{}

		public BackboneDataSheetNotFoundException(string message, string locator)
			: base(message, locator)
		{}
	}
}
