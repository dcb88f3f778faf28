/*
 * Polls a directory tree on a background task and raises FilesAdded with the full paths of
 * matching files that appeared since the last scan. Each pass of TimerCallBack waits, then, while
 * holding _LockObject, rebuilds fileDeltaDictionaryNew, shuffles it and passes it to GetDeltas.
 * GetDeltas compares it with fileDeltaDictionaryOld, cancels added/removed pairs that look like
 * renames, and makes the new snapshot the old one.
 */
namespace Daltemex.Moxie.ContentLogging.Watchdog.FileSystem
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Globalization;
	using System.Threading;
	using System.Threading.Tasks;

	public class MultipleDirectoryWatchdog : IDirectoryWatchdog, IDisposable
	{
		/// <summary>
		/// Written by StartWatching and StopWatching and read by the polling task; the scan methods
		/// check it again, so a stop in the middle of a pass skips the snapshot swap.
		/// </summary>
		private volatile bool _CanContinue = true;

		/// <summary>
		/// Milliseconds per wait slice; three slices put about 3000 ms between scans.
		/// </summary>
		private const int _ExecutionTime = 1000;

		private SearchOption _SearchOption = SearchOption.AllDirectories;

		/// <summary>
		/// Replaced by StartWatching once cancelled, so a restarted loop gets a fresh, uncancelled
		/// token.
		/// </summary>
		private CancellationTokenSource cts = new CancellationTokenSource();

		/// <summary>
		/// Only StopWatching sets it, which ends a pending Wait at once; otherwise each Wait simply
		/// times out.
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
		private readonly string _RootDirectory;

		/// <summary>
		/// Handlers run on the polling task while _LockObject is held.
		/// </summary>
		public event EventHandler<FileChangeEventArgs> FilesAdded
		{
			add { _FilesAdded += value; }
			remove { _FilesAdded -= value; }
		}

		public MultipleDirectoryWatchdog(string rootDirectory, string expectedExtension, SearchOption searchOption)
		{
			if (string.IsNullOrEmpty(rootDirectory) || string.IsNullOrWhiteSpace(rootDirectory))
			{
				throw new ArgumentException("directory must be valid");
			}

			if (!Directory.Exists(rootDirectory))
			{
				throw new ArgumentException("directory must exist");
			}

			if (string.IsNullOrEmpty(expectedExtension) || string.IsNullOrWhiteSpace(expectedExtension))
			{
				throw new ArgumentException("expected Extension must be valid");
			}

			_RootDirectory = rootDirectory;
			_SearchOption = searchOption;

			_ExpectedExtensions = string.Format(CultureInfo.InvariantCulture, "{0}{1}","*", expectedExtension);
			_LockObject = new object();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Resets the wait handle that a stop left set, so waits time out again instead of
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
		/// Cancels first, so a pending Wait throws OperationCanceledException; TimerCallBack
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
		/// only the additions left after rename matching are raised.
		/// </summary>
		private void GetDeltas()
		{
			if (!_CanContinue)
			{
				return;
			}

			List<string> filesAdded = new List<string>();
			foreach (var key in fileDeltaDictionaryNew.Keys)
			{
				if (!fileDeltaDictionaryOld.ContainsKey(key))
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

			// Runs from the end so that removals do not shift indexes not yet visited; each added
			// path cancels at most one removed path.
			for (int i = filesAdded.Count - 1; i >= 0; i--)
			{
				for (int j = filesRemoved.Count - 1; j >= 0; j--)
				{
					// Compares the lengths of the full paths. Equal-length paths match when their
					// names differ only in the first character, e.g. removed C:\d\Alog1.xml and
					// added C:\d\Blog1.xml both give log1.
					if (filesAdded[i].Length == filesRemoved[j].Length)
					{
						var fileAddedName = Path.GetFileNameWithoutExtension(filesAdded[i]);
						var fileRemovedName = Path.GetFileNameWithoutExtension(filesRemoved[j]);
						if (fileAddedName.Substring(1).Equals(fileRemovedName.Substring(1)))
						{
							filesAdded.Remove(filesAdded[i]);
							filesRemoved.Remove(filesRemoved[j]);
							break;
						}
					}
					else
					{
						// Otherwise the pair matches when one name contains the other, e.g.
						// report.xml removed and report_v2.xml added; Contains is case-sensitive,
						// unlike the snapshot keys.
						var fileAddedName = Path.GetFileNameWithoutExtension(filesAdded[i]);
						var fileRemovedName = Path.GetFileNameWithoutExtension(filesRemoved[j]);
						if (fileAddedName.Contains(fileRemovedName))
						{
							filesAdded.Remove(filesAdded[i]);
							filesRemoved.Remove(filesRemoved[j]);
							break;
						}
						if (fileRemovedName.Contains(fileAddedName))
						{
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

			// The snapshot is swapped before the event, so if a handler throws, TimerCallBack
			// swallows the exception and those additions are never reported again.
			fileDeltaDictionaryOld = fileDeltaDictionaryNew;

			if (filesAdded.Count > 0)
			{
				FileChangeEventArgs events = new FileChangeEventArgs(filesAdded.ToArray());
				OnFileAdded(events);
			}
		}

		protected virtual void OnFileAdded(FileChangeEventArgs events)
		{
			if (_FilesAdded != null)
			{
				_FilesAdded(this, events);
			}
		}

		private event EventHandler<FileChangeEventArgs> _FilesAdded;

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
		/// Keys are bare file names, so with AllDirectories a name found in two subfolders keeps
		/// only the first path; names starting with ~, { or } are skipped.
		/// </summary>
		private void GetFilesInDirectories(DirectoryInfo rootDirectory)
		{
			if (!_CanContinue)
			{
				return;
			}
			fileDeltaDictionaryNew = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var item in rootDirectory.GetFiles(_ExpectedExtensions, _SearchOption))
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

		private Dictionary<string, string> Shuffle(Dictionary<string, string> source)
		{
			var rand = new Random();

			return source.OrderBy(x => rand.Next()).ToDictionary(item => item.Key, item => item.Value);
		}

		/// <summary>
		/// Waits three one-second slices, checking cancellation between them, then scans under the
		/// lock. A failed pass is dropped and the next one polls again; only disposal ends the loop,
		/// a stop ends it through the token, and OutOfMemoryException is rethrown.
		/// </summary>
		private void TimerCallBack(CancellationToken cancelToken)
		{
			bool exceptionOccurred = false;
			while (!exceptionOccurred && !cancelToken.IsCancellationRequested && _CanContinue)
			{
				try
				{
					for (int i = 0; i < 3; i++)
					{
						mres.Wait(_ExecutionTime, cancelToken);
						if (exceptionOccurred || cancelToken.IsCancellationRequested)
						{
							break;
						}
					}

					if (!cancelToken.IsCancellationRequested)
					{
						lock (_LockObject)
						{
							DirectoryInfo rootDirectory = new DirectoryInfo(_RootDirectory);
							GetFilesInDirectories(rootDirectory);
							// An empty scan skips GetDeltas and keeps the old snapshot, so files
							// that are deleted and later recreated under the same names are not
							// reported.
							if (fileDeltaDictionaryNew.Count > 0)
							{
								fileDeltaDictionaryNew = Shuffle(fileDeltaDictionaryNew);
								GetDeltas();
							}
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
