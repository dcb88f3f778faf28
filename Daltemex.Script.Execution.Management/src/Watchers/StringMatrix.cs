/*
 * A matrix of strings with no added behaviour.
 */
namespace Daltemex.Script.Execution.Management.Watchers
{
	public class StringMatrix : Matrix<string>
	{
		public StringMatrix() : base()
		{}
	}
}
