/*
 * Declares a serializable exception whose constructors only forward a message, an inner exception
 * or serialization data to the Exception base, adding no state of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daltemex.Media.DirectShow
{
	[Serializable]
	public class TuneRequestFailedException : Exception
	{
		public TuneRequestFailedException() : base() { }
		public TuneRequestFailedException(string message) : base(message) { }
		public TuneRequestFailedException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// Used during deserialization to rebuild the exception from the stored data.
		/// </summary>
		protected TuneRequestFailedException(
		SerializationInfo info,
		StreamingContext context) : base(info, context) { }
	}
}
