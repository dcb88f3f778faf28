/*
 * Event data pairing a cell with the text value it received; DataPipeNotify creates one for each
 * matched cell when dispatching to listeners.
 */
using System;
namespace Daltemex.Communication.DataPipe
{
	public class DataPipeCellEventArgs : EventArgs
	{
	    private DataPipeCell locator;
	    private string data;

	    public DataPipeCell Locator
	    {
	        get
	        {
	            return this.locator;
	        }
	        set
	        {
	            this.locator = value;
	        }
	    }
        public string Data
	    {
	        get
	        {
	            return this.data;
	        }
	        set
	        {
	            this.data = value;
	        }
	    }

		/// <summary>
		/// Both values are stored as passed, and the setters let handlers replace them.
		/// </summary>
		public DataPipeCellEventArgs(DataPipeCell locator, string data)
		{
			this.locator = locator;
			this.data = data;
		}
	}
}
