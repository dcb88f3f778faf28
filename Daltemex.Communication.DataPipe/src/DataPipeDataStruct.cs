/*
 * Pairs a cell locator with its data and renders the pair as one tab-separated record ending in a
 * carriage return.
 */
namespace Daltemex.Communication.DataPipe
{
	public struct DataPipeDataStruct
	{
		private const string TAB = "\t";
		private const string CARRIAGE_RETURN = "\r";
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

		public DataPipeDataStruct(DataPipeCell locator, string data)
		{
			this.locator = locator;
			this.data = data;
		}

		public override string ToString()
		{
			// Cell S1R2C3 with data 42 gives S1R2C3\t42\r; the TAB and CARRIAGE_RETURN constants
			// hold the same characters.
			return this.locator.ToString() + "\t" + this.data + "\r";
		}
	}
}
