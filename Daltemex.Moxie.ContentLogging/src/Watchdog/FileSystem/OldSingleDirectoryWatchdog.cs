/*
 * Polls one directory, without its subfolders, about once a second on a background task, and
 * raises FilesAdded, FilesRemoved and FilesRenamed by comparing successive snapshots of matching
 * file names. Each pass of TimerCallBack takes _LockObject, rebuilds fileDeltaDictionaryNew in
 * GetFilesInDirectories and calls GetDeltas. GetDeltas pairs added entries with removed ones as
 * renames, swaps the snapshots, and raises the events in that order.
 */
namespace Daltemex.Moxie.ContentLogging.Watchdog.FileSystem
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.IO;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;

	public class OldSingleDirectoryWatchdog : IDirectoryWatchdog, IDisposable
	{
		/// <summary>
		/// Written by StartWatching and StopWatching and read by the polling task; a stop in the
		/// middle of a pass makes the scan methods skip the snapshot swap and the events.
		/// </summary>
		private volatile bool _CanContinue = true;

		/// <summary>
		/// Milliseconds one Wait lasts, which is the gap between scans apart from scan time.
		/// </summary>
		private const int _ExecutionTime = 1000;

		/// <summary>
		/// Replaced by StartWatching once cancelled, so a restarted loop gets a fresh token.
		/// </summary>
		private CancellationTokenSource cts = new CancellationTokenSource();

		/// <summary>
		/// Only StopWatching sets it, so a pending Wait ends at once; otherwise each Wait times
		/// out.
		/// </summary>
		private readonly ManualResetEventSlim mres = new ManualResetEventSlim();

		/// <summary>
		/// Keyed by file name, case-insensitive, with the full path as value. It starts empty, so
		/// the first scan reports every matching file as added.
		/// </summary>
		private Dictionary<string, string> fileDeltaDictionaryOld = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		private Dictionary<string, string> fileDeltaDictionaryNew;

		private readonly string _ExpectedExtensions;

		private readonly object _LockObject;
		private readonly string _WatchedRooDirectory;

		/// <summary>
		/// All three events are raised on the polling task while _LockObject is held.
		/// </summary>
		public event EventHandler<FileChangeEventArgs> FilesAdded
		{
			add { _FilesAdded += value; }
			remove { _FilesAdded -= value; }
		}

		public event EventHandler<FileChangeEventArgs> FilesRemoved
		{
			add { _FilesRemoved += value; }
			remove { _FilesRemoved -= value; }
		}

		public event EventHandler<FileChangeEventArgs> FilesRenamed
		{
			add { _FilesRenamed += value; }
			remove { _FilesRenamed -= value; }
		}

		/// <summary>
		/// Throws ArgumentException for a blank directory or extension, or for a directory that
		/// does not exist; "*" is put in front of the extension, e.g. ".xml" becomes "*.xml".
		/// </summary>
		public OldSingleDirectoryWatchdog(string directory, string expectedExtension)
		{
			if (string.IsNullOrEmpty(directory) || string.IsNullOrWhiteSpace(directory))
			{
				throw new ArgumentException("directory must be valid");
			}

			if (!Directory.Exists(directory))
			{
				throw new ArgumentException("directory must exist");
			}

			if (string.IsNullOrEmpty(expectedExtension) || string.IsNullOrWhiteSpace(expectedExtension))
			{
				throw new ArgumentException("expected Extension must be valid");
			}

			_WatchedRooDirectory = directory;
			_ExpectedExtensions = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "*", expectedExtension);
			_LockObject = new object();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Resets the wait handle that a stop left set, so waits time out again rather than
		/// returning at once.
		/// </summary>
		public void StartWatching()
		{
			if (cts.IsCancellationRequested)
			{
				cts = new CancellationTokenSource();
			}
			mres.Reset();
			_CanContinue = true;
			CancellationToken token = cts.Token;
			Task.Factory.StartNew(() => { TimerCallBack(token); }, token);
		}

		/// <summary>
		/// Cancelling first makes a pending Wait throw OperationCanceledException; TimerCallBack
		/// catches it, and its loop test then sees the cancellation.
		/// </summary>
		public void StopWatching()
		{
			cts.Cancel();
			mres.Set();
			_CanContinue = false;
		}

		/// <summary>
		/// Does not stop polling; a running loop ends when its next Wait throws
		/// ObjectDisposedException.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				mres.Dispose();
				cts.Dispose();
			}
		}

		/// <summary>
		/// Added names are those only in the new snapshot, removed names those only in the old one;
		/// each matched pair leaves both lists and becomes one rename entry.
		/// </summary>
		private void GetDeltas()
		{
			if (!_CanContinue)
			{
				return;
			}

			List<string> filesAdded = new List<string>();
			foreach(var key in fileDeltaDictionaryNew.Keys)
			{
				if(!fileDeltaDictionaryOld.ContainsKey(key))
				{
					filesAdded.Add(fileDeltaDictionaryNew[key]);
				}
			}

			List<string> filesRemoved = new List<string>();
			foreach (var key in fileDeltaDictionaryOld.Keys)
			{
				if (!fileDeltaDictionaryNew.ContainsKey(key))
				{
					filesRemoved.Add(fileDeltaDictionaryOld[key]);
				}
			}

			// Each rename entry reads "new  From  old", also when the removed name contains the
			// added one.
			List<string> filesRenamed = new List<string>();

			// Runs from the end so that removals do not shift indexes not yet visited; each added
			// path pairs with at most one removed path.
			for (int i = filesAdded.Count - 1; i >= 0; i--)
			{
				for (int j = filesRemoved.Count - 1; j >= 0; j--)
				{
					// Compares the lengths of the full paths. Equal-length paths pair when their
					// names differ only in the first character, e.g. added C:\d\Blog1.xml and
					// removed C:\d\Alog1.xml give "C:\d\Blog1.xml  From  C:\d\Alog1.xml".
					if (filesAdded[i].Length == filesRemoved[j].Length)
					{
						var fileAddedName = Path.GetFileNameWithoutExtension(filesAdded[i]);
						var fileRemovedName = Path.GetFileNameWithoutExtension(filesRemoved[j]);
						if (fileAddedName.Substring(1).Equals(fileRemovedName.Substring(1)))
						{
							filesRenamed.Add(filesAdded[i] + "  From  " + filesRemoved[j]);
							filesAdded.Remove(filesAdded[i]);
							filesRemoved.Remove(filesRemoved[j]);
							break;
						}
					}
					else
					{
						// Otherwise the pair matches when one name contains the other, e.g.
						// report_v2.xml added and report.xml removed; Contains is case-sensitive,
						// unlike the snapshot keys.
						var fileAddedName = Path.GetFileNameWithoutExtension(filesAdded[i]);
						var fileRemovedName = Path.GetFileNameWithoutExtension(filesRemoved[j]);
						if (fileAddedName.Contains(fileRemovedName))
						{
							filesRenamed.Add(filesAdded[i] + "  From  " + filesRemoved[j]);
							filesAdded.Remove(filesAdded[i]);
							filesRemoved.Remove(filesRemoved[j]);
							break;
						}
						if (fileRemovedName.Contains(fileAddedName))
						{
							filesRenamed.Add(filesAdded[i] + "  From  " + filesRemoved[j]);
							filesAdded.Remove(filesAdded[i]);
							filesRemoved.Remove(filesRemoved[j]);
							break;
						}
					}
				}
			}

			// A stop during matching keeps the old snapshot and raises nothing.
			if (!_CanContinue)
			{
				return;
			}

			// The snapshot is swapped before the events. If a handler throws, TimerCallBack
			// swallows the exception, the later events of this pass are skipped, and none of them
			// is raised again.
			fileDeltaDictionaryOld = fileDeltaDictionaryNew;

			// An event fires only when its list is not empty, so an unchanged folder raises
			// nothing.
			if (filesAdded.Count > 0)
			{
				FileChangeEventArgs events = new FileChangeEventArgs(filesAdded.ToArray());
				OnFileAdded(events);
			}

			if (filesRemoved.Count > 0)
			{
				FileChangeEventArgs events = new FileChangeEventArgs(filesRemoved.ToArray());
				OnFileRemoved(events);
			}

			if (filesRenamed.Count > 0)
			{
				FileChangeEventArgs events = new FileChangeEventArgs(filesRenamed.ToArray());
				OnFileRenamed(events);
			}
		}

		protected virtual void OnFileAdded(FileChangeEventArgs events)
		{
			if (_FilesAdded != null)
			{
				_FilesAdded(this, events);
			}
		}

		protected virtual void OnFileRemoved(FileChangeEventArgs events)
		{
			if (_FilesRemoved != null)
			{
				_FilesRemoved(this, events);
			}
		}

		protected virtual void OnFileRenamed(FileChangeEventArgs events)
		{
			if (_FilesRenamed != null)
			{
				_FilesRenamed(this, events);
			}
		}

		private event EventHandler<FileChangeEventArgs> _FilesAdded;

		private event EventHandler<FileChangeEventArgs> _FilesRemoved;

		private event EventHandler<FileChangeEventArgs> _FilesRenamed;

		private IEnumerable<FileInfo> GetFilesByExtension(DirectoryInfo directory, string[] extensions)
		{
			if (extensions == null)
			{
				throw new ArgumentNullException("extensions");
			}

			IEnumerable<FileInfo> files = directory.EnumerateFiles();
			return files.Where(f => extensions.Contains(f.Extension));
		}


		/// <summary>
		/// Lists only the top directory; names starting with ~, { or } are never tracked, so they
		/// raise no events.
		/// </summary>
		private void GetFilesInDirectories(DirectoryInfo watchedDirectories)
		{
			if (!_CanContinue)
			{
				return;
			}
			fileDeltaDictionaryNew = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var item in watchedDirectories.GetFiles(_ExpectedExtensions, SearchOption.TopDirectoryOnly))
			{
				if (!_CanContinue)
				{
					break;
				}
				char firstChar = item.Name[0];
				if (firstChar != '~' && firstChar != '{' && firstChar != '}' && !fileDeltaDictionaryNew.ContainsKey(item.Name))
				{
					fileDeltaDictionaryNew.Add(item.Name, item.FullName);
				}
			}
		}

		/// <summary>
		/// Unlike the tree watcher, compares every pass even when the folder is empty, so removing
		/// the last files is reported. A failed pass is dropped and the next one polls again; only
		/// disposal ends polling, a stop ends it through the token.
		/// </summary>
		private void TimerCallBack(CancellationToken cancelToken)
		{
			bool exceptionOccurred = false;
			while (!exceptionOccurred && !cancelToken.IsCancellationRequested && _CanContinue)
			{
				try
				{
					mres.Wait(_ExecutionTime, cancelToken);
					if (!cancelToken.IsCancellationRequested)
					{
						lock (_LockObject)
						{
							
								DirectoryInfo watchedDirectories = new DirectoryInfo(_WatchedRooDirectory);
								GetFilesInDirectories(watchedDirectories);
								GetDeltas();
							
						}
					}
				}
				catch (Exception exception)
				{
					exceptionOccurred = exception is ObjectDisposedException;
					if (exception is OutOfMemoryException)
					{
						// MSFT recommends that we do not catch this exception.
						// Rethrowing it as we do not know the source of this exception.
						throw;
					}
				}
			}
		}
	}
}
