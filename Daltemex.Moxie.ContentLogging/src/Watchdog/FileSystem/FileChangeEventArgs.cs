/*
 * Carries the paths of one file-change notification; the array is kept exactly as passed, so
 * handlers read the caller's own array.
 */
namespace Daltemex.Moxie.ContentLogging.Watchdog.FileSystem
{
	using System;

	public class FileChangeEventArgs : EventArgs
	{
		private readonly string[] _FileChanges;

		public string[] FileChanges
		{
			get { return _FileChanges; }
		}

		public FileChangeEventArgs(string[] fileChanges)
		{
			_FileChanges = fileChanges;
		}
	}
}
