/*
 * Read-only pairing of a cell with a string value; both are fixed at construction because neither
 * property has a setter.
 */
namespace Daltemex.Communication.DataPipe
{
	public class DataPipeCellValue
	{
	    private DataPipeCell _Cell;
	    private string _DataValue;

	    public DataPipeCell Cell
	    {
	        get
	        {
	            return this._Cell;
	        }
	    }
        public string DataValue
	    {
	        get
	        {
	            return this._DataValue;
	        }
	    }

		public DataPipeCellValue(DataPipeCell Cell, string Value)
		{
			this._Cell = Cell;
			this._DataValue = Value;
		}
	}
}
