/*
 * Event data for status file events; it carries nothing beyond EventArgs.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
	public class
		StatusFileEventArgs :
		EventArgs
	{
		public
			StatusFileEventArgs()
		{}
	}
}
