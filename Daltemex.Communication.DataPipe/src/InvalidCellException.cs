/*
 * Raised by the DataPipeCell Row and Column setters for out-of-range values.
 */
using System;

namespace Daltemex.Communication.DataPipe
{
	public class InvalidCellException : Exception
	{
		public InvalidCellException(string message) : base(message) { }
	}
}
