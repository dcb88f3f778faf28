/*
 * Thrown when a sheet cell cannot be found or created; as a BackboneDataItemNotFoundException
 * subclass it is caught by handlers of that type.
 */
namespace Daltemex.Script.Execution.Management.Watchers
{
	public class BackboneDataCellNotFoundException : BackboneDataItemNotFoundException
	{
		public BackboneDataCellNotFoundException()
			: base()
		{}

		public BackboneDataCellNotFoundException(string message)
			: base(message)
		{}

		public BackboneDataCellNotFoundException(string message, string locator)
			: base(message, locator)
		{}
	}
}
