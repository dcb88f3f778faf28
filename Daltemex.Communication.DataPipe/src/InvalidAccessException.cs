/*
 * Exception that carries only a message, handed unchanged to the base Exception.
 */
using System;

namespace Daltemex.Communication.DataPipe
{
	public class InvalidAccessException : Exception
	{
		public InvalidAccessException(string message) : base(message) { }
	}
}
