/*
 * Runs a background task that periodically finds compressed status request files under a root
 * folder, reads them and passes their records to a status request processor. Each cycle waits,
 * checks the repository connection and builds the expected file path for every computer the
 * repository lists. It queues each file it finds, then drains the queue: it decompresses each
 * file, maps its folder names back through the name converter, parses the CSV and deletes both
 * files. Starting, stopping, disposing and external enqueueing share one lock, because stopping
 * cancels the shared token and discards the queue. An exception that escapes the task is written
 * to the event log and raised as Faulted.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.ContentLogging.Status.Request;
using Daltemex.Moxie.Compression;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;
using Daltemex.Moxie.LogServer.Status.Diagnostics;
using Daltemex.Moxie.LogServer.Status.Properties;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
	/// <summary>
	/// Provides a service for reading status request files.
	/// </summary>
	public class StatusRequestFileReaderService : IStatusRequestFileReaderService, IStatusRepositoryConnectionMonitorable, IDisposable
	{
		private const string StatusRequestFileName = "statusrequest.csv";
		/// <summary>
		/// Name of the compressed file looked for in each computer folder; ProcessFile deletes it
		/// once it has got past decompression and name recovery.
		/// </summary>
		private const string CompressedStatusRequestFileName = "statusrequest.ovxgz";

		private readonly StatusRequestFileReaderConfiguration _Configuration;
		/// <summary>
		/// Upper bound on how many queued files one cycle dequeues; with 30000 files queued, 25000
		/// are handled in this cycle and the other 5000 after the next sleeps.
		/// </summary>
		private readonly int _RecordsPerCycle = 25000;
		/// <summary>
		/// Serializes StartService, StopService, Dispose and ProcessStatusRequestFile, so no file
		/// is enqueued while stopping drains the queue and sets it to null.
		/// </summary>
		private readonly object _StartStopLock = new object();
		private readonly StatusRequestSerializer _StatusRequestSerializer = new StatusRequestSerializer();
		private readonly IFileCompressorService _FileCompressorService = new GZipFileCompressorService();
		/// <summary>
		/// Converts forest, domain and computer names to folder names for discovery in Work, and
		/// back again in ProcessFile; both directions must succeed for a found file to be
		/// processed.
		/// </summary>
		private readonly FileSystemSafeNameConverter _NameConverter = new FileSystemSafeNameConverter();
		/// <summary>
		/// Renders the aggregate exception for the event log entry in OnFaulted, without stack
		/// traces but with inner exceptions.
		/// </summary>
		private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(
			new ExceptionStringGeneratorConfiguration
			{
				StackTrace = false,
				InnerExceptions = true
			});
		private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();

		private CancellationTokenSource _CancellationTokenSource;
		/// <summary>
		/// Copy of the source's token, read by Work and ProcessFile, so the task never touches
		/// _CancellationTokenSource, which OnStopService sets to null.
		/// </summary>
		private CancellationToken _CancellationToken;
		/// <summary>
		/// Created on each start and set to null on stop; filled by the discovery step in Work and
		/// by ProcessStatusRequestFile, and drained only by Work.
		/// </summary>
		private ConcurrentQueue<FileInfo> _FileQueue;
		private readonly string _RootFolder;
		private readonly ILogServerStatusRepository _StatusRepository;
		private readonly StatusRequestProcessorService _StatusRequestProcessor;
		private Task _WorkTask;
		private bool _IsDisposed;

		/// <summary>
		/// Indicates whether this instance has been started.
		/// </summary>
		public bool IsStarted { get; private set; }

		#region Events


		#region StatusRepositoryConnectionSucceeded
		
		/// <summary>
		/// Backing delegate for the explicit accessor below; Work raises it on the worker task's
		/// thread in every cycle where CanConnect returns true.
		/// </summary>
		private event EventHandler _StatusRepositoryConnectionSucceeded;

		/// <summary>
		/// Occurs when the status repository connection succeeded.
		/// </summary>
		public event EventHandler StatusRepositoryConnectionSucceeded
		{
			add { _StatusRepositoryConnectionSucceeded += value; }
			remove { _StatusRepositoryConnectionSucceeded -= value; }
		}

		/// <summary>
		/// Called when an <see cref="StatusRepositoryConnectionSucceeded"/> event occurs.
		/// </summary>
		private void OnStatusRepositoryConnectionSucceeded()
		{
			// A handler exception raised from here propagates to the general catch in Work, so the
			// rest of that cycle, including file processing, is skipped.
			if (_StatusRepositoryConnectionSucceeded != null)
			{
				_StatusRepositoryConnectionSucceeded(this, new EventArgs());
			}
		}

		#endregion


		#region StatusRepositoryConnectionFailed

		/// <summary>
		/// Raised by Work on the worker thread in each cycle where CanConnect returns false, before
		/// the extra 15 second wait.
		/// </summary>
		private event EventHandler _StatusRepositoryConnectionFailed;

		/// <summary>
		/// Occurs when the status repository connection fails.
		/// </summary>
		public event EventHandler StatusRepositoryConnectionFailed
		{
			add { _StatusRepositoryConnectionFailed += value; }
			remove { _StatusRepositoryConnectionFailed -= value; }
		}

		/// <summary>
		/// Called when an <see cref="StatusRepositoryConnectionFailed"/> event occurs.
		/// </summary>
		private void OnStatusRepositoryConnectionFailed()
		{
			if (_StatusRepositoryConnectionFailed != null)
			{
				_StatusRepositoryConnectionFailed(this, new EventArgs());
			}
		}

		#endregion


		#region Faulted

		/// <summary>
		/// Raised last by OnFaulted(AggregateException), after the monitor message and the event
		/// log entry, on the task continuation's thread.
		/// </summary>
		private event EventHandler _Faulted;

		/// <summary>
		/// Occurs when a status request file processor service has become faulted.
		/// </summary>
		public event EventHandler Faulted
		{
			add { _Faulted += value; }
			remove { _Faulted -= value; }
		}

		/// <summary>
		/// Called when an <see cref="Faulted"/> event occurs.
		/// </summary>
		private void OnFaulted()
		{
			if (_Faulted != null)
			{
				_Faulted(this, new EventArgs());
			}
		}

		#endregion


		#region StatusRequestFileRead

		private event EventHandler<StatusRequestRecordEventArgs> _StatusRequestFileRead;

		/// <summary>
		/// Occurs when a status request file has been read.
		/// </summary>
		public event EventHandler<StatusRequestRecordEventArgs> StatusRequestFileRead
		{
			add { _StatusRequestFileRead += value; }
			remove { _StatusRequestFileRead -= value; }
		}

		/// <summary>
		/// Called when a <see cref="StatusRequestFileRead"/> event occurs.
		/// </summary>
		private void OnStatusRequestFileRead(StatusRequestRecord[] records, string file)
		{
			if (_StatusRequestFileRead != null)
			{
				_StatusRequestFileRead(this, new StatusRequestRecordEventArgs(records, file));
			}
		}

		#endregion


		#endregion


		#region Constructors

		/// <summary>
		/// Initialize a new instance of this class by setting default configuration values.
		/// </summary>
		/// <param name="rootFolder">
		/// The folder in which to search for status request files.
		/// </param>
		/// <param name="statusRepository">
		/// The repository to use for storing status request objects.
		/// </param>
		public StatusRequestFileReaderService(string rootFolder, ILogServerStatusRepository statusRepository)
			: this(rootFolder, statusRepository, new StatusRequestFileReaderConfiguration())
		{
		}

		/// <summary>
		/// Initialize a new instance of this class by using the supplied configuration values.
		/// </summary>
		/// <param name="rootFolder">
		/// The root directory in which to search for available requests.
		/// </param>
		/// <param name="statusRepository">
		/// The repository to use for updating the clients and related status request objects.
		/// </param>
		/// <param name="configuration">
		/// The configuration.
		/// </param>
		public StatusRequestFileReaderService(string rootFolder, ILogServerStatusRepository statusRepository, StatusRequestFileReaderConfiguration configuration)
		{
			#region Validation

			// Null and blank values are checked separately, so callers get ArgumentNullException
			// or ArgumentException respectively.
			if (rootFolder == null)
			{
				throw new ArgumentNullException("rootFolder");
			}
			if (string.IsNullOrWhiteSpace(rootFolder))
			{
				throw new ArgumentException("Empty or whitespace.", "rootFolder");
			}
			if (statusRepository == null)
			{
				throw new ArgumentNullException("statusRepository");
			}
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			#endregion

			_RootFolder = rootFolder;
			_StatusRepository = statusRepository;
			_Configuration = configuration;

			// The processor gets its own container finder, rooted at the same folder the worker
			// searches, and the same repository.
			IContainerFinder folderFinder = new FileSystemContainerFinder(rootFolder);
			_StatusRequestProcessor = new StatusRequestProcessorService(statusRepository, folderFinder);
		}

		#endregion


		#region Methods

		#region StartService

		public void StartService()
		{
			// Checked once before taking the lock to fail fast, then again inside it, so two
			// concurrent callers cannot both start a task; IsStarted is set only after
			// OnStartService returns, so a failed start leaves the service stopped.
			if (IsStarted)
			{
				throw new InvalidOperationException("Already started.");
			}

			lock (_StartStopLock)
			{
				if (IsStarted)
				{
					throw new InvalidOperationException("Already started.");
				}

				OnStartService();
				IsStarted = true;
			}
		}

		#endregion


		#region StopService

		public void StopService()
		{
			// Same double check as StartService; if OnStopService throws, IsStarted stays true.
			if (!IsStarted)
			{
				throw new InvalidOperationException("Already stopped.");
			}

			lock (_StartStopLock)
			{
				if (!IsStarted)
				{
					throw new InvalidOperationException("Already stopped.");
				}

				OnStopService();
				IsStarted = false;
			}
		}

		#endregion


		#region ProcessStatusRequestFile


		/// <summary>
		/// Processes the specified status request file.
		/// </summary>
		/// <param name="file">
		/// The file.
		/// </param>
		public void ProcessStatusRequestFile(string file)
		{
			#region Validation

			// Existence is checked only at enqueue time. The file must sit three folder levels
			// deep as forest, domain and computer for ProcessFile to recover the names, and unlike
			// discovery in Work, no duplicate check is made.
			if (file == null)
			{
				throw new ArgumentNullException("file");
			}
			if (string.IsNullOrWhiteSpace(file))
			{
				throw new ArgumentException("Empty or whitespace.", "file");
			}

			var fileInfo = new FileInfo(file);

			if (!fileInfo.Exists)
			{
				string reason = string.Format(
					CultureInfo.InvariantCulture,
					"File '{0}' not found.",
					fileInfo.FullName);
				throw new FileNotFoundException(reason, fileInfo.FullName);
			}
			// This unlocked check only fails fast; the repeated check inside the lock is what
			// guarantees _FileQueue is not null when enqueueing.
			if (!IsStarted)
			{
				throw new InvalidOperationException("Service is not started.");
			}

			#endregion

			lock (_StartStopLock)
			{
				if (!IsStarted)
				{
					throw new InvalidOperationException("Service is not started.");
				}

				// Enqueued under the lock, so OnStopService cannot set the queue to null in
				// between; the file is picked up by the next cycle's processing loop.
				_FileQueue.Enqueue(fileInfo);
			}
		}


		#endregion


		#region OnStartService

		private void OnStartService()
		{
			if (LogServerPerformanceCounter.MonitorIsConnected())
			{
				LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, Resources.StatusRequestFileReaderStarting);
			}

			try
			{
				// A fresh source and token for every start, since stopping cancels the previous
				// ones and may dispose them.
				_CancellationTokenSource = new CancellationTokenSource();
				_CancellationToken = _CancellationTokenSource.Token;

				_FileQueue = new ConcurrentQueue<FileInfo>();

				_WorkTask = new Task(Work);
				// The continuation runs however the task ends, but only a task that ended by an
				// exception, such as an OutOfMemoryException rethrown by Work, has a non-null
				// Exception and reaches OnFaulted.
				_WorkTask.ContinueWith((Task t) =>
					{
						if (t != null && t.Exception != null)
						{
							OnFaulted(t.Exception);
						}
					});
				_WorkTask.Start();

				if (LogServerPerformanceCounter.MonitorIsConnected())
				{
					LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, Resources.StatusRequestFileReaderStartSuccessful);
				}
			}
			catch (Exception e)
			{
				if (LogServerPerformanceCounter.MonitorIsConnected())
				{
					var errorMessage = string.Format(
						CultureInfo.InvariantCulture,
						Resources.StatusRequestFileReaderStartFailed,
						e.Message);
					LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);
				}

				// Rethrown so that StartService skips setting IsStarted.
				throw;
			}
		}

		#endregion


		#region OnStopService

		private void OnStopService()
		{
			if (LogServerPerformanceCounter.MonitorIsConnected())
			{
				LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, Resources.StatusRequestFileReaderStopping);
			}

			try
			{
				// Cancelling makes a pending Sleep in Work throw OperationCanceledException, which
				// ends its loop, and stops the processing loop after the current file; if the task
				// already ended by a fault, Wait throws its AggregateException, which the catch
				// below reports and rethrows.
				_CancellationTokenSource.Cancel();
				// Waits at most 15 seconds; stopping goes on even if a file is still being
				// processed, and an unfinished task is then left undisposed and keeps its
				// cancelled token, so it ends after that file.
				bool workFinished = _WorkTask.Wait(TimeSpan.FromSeconds(15));

				FileInfo fi = null;
				// Discards pending files, which are not kept anywhere; discovery in a later run
				// finds again any that are still on disk.
				while (_FileQueue.TryDequeue(out fi)) { }

				if (workFinished)
				{
					_WorkTask.Dispose();
					_CancellationTokenSource.Dispose();
					// Replaces the field with a default token, which can never be cancelled.
					_CancellationToken = new CancellationToken();
				}
				_WorkTask = null;
				_CancellationTokenSource = null;

				_FileQueue = null;

				if (LogServerPerformanceCounter.MonitorIsConnected())
				{
					LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, Resources.StatusRequestFileReaderStopSuccessful);
				}
			}
			catch (Exception e)
			{
				if (LogServerPerformanceCounter.MonitorIsConnected())
				{
					var errorMessage = string.Format(
						CultureInfo.InvariantCulture,
						Resources.StatusRequestFileReaderStopFailed,
						e.Message);
					LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);
				}

				// Rethrown so that StopService leaves IsStarted true.
				throw;
			}
		}

		#endregion


		#region Work


		/// <summary>
		/// Runs the work that is executed by the <see cref="_WorkTask"/>.
		/// </summary>
		private void Work()
		{
			// Each pass is one cycle: sleep, discover, process up to _RecordsPerCycle files, sleep
			// again. Cycles therefore start about twice StatusRequestProcessingFrequencySeconds
			// apart plus processing time; a 30 second setting gives roughly one minute.
			while (!_CancellationToken.IsCancellationRequested)
			{
				try
				{
					Sleep();

					// Iterate over all computers in the database.
					LogServerStatusTraceSources.StatusRequestTraceSource.TraceEvent(
						TraceEventType.Verbose,
						(int)LogServerStatusTraceEventId.General,
						Resources.StatusRequestProcessingCycleStarting);

					LogServerPerformanceCounter.SendMessageToMonitor(
						(int)MessageLevel.Info,
						Resources.StatusRequestProcessingCycleStarting);

					// On failure the cycle waits another 15 seconds and starts over, so with a 30
					// second setting retries come roughly every 45 seconds.
					if (_StatusRepository.CanConnect())
					{
						OnStatusRepositoryConnectionSucceeded();
					}
					else
					{
						OnStatusRepositoryConnectionFailed();
						Sleep(TimeSpan.FromSeconds(15), _CancellationToken);
						continue;
					}

					IClientLoggingAgentComputerRecord[] computers = _StatusRepository.GetComputers();

					// A null result skips discovery, but the queue is still drained, so files
					// queued earlier or from outside are still processed.
					if (computers != null)
					{
						string message = string.Format(
							CultureInfo.InvariantCulture,
							Resources.StatusRequestComputersFound,
							computers.Length);

						LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, message);

						for (int iA = 0; iA < computers.Length; iA++)
						{
							var clientLoggingAgentComputerRecord = computers[iA];

							string safeForest = null;
							string safeDomain = null;
							string safeComputerName = null;
							string[] safeUserNamesFromFile = null;

							// A computer whose names cannot be converted is skipped without any
							// message.
							bool success = _NameConverter.TryGetSafeActiveDirectoryFolderNames(
								   clientLoggingAgentComputerRecord.Forest,
								   out safeForest,
								   clientLoggingAgentComputerRecord.Domain,
								   out safeDomain,
								   clientLoggingAgentComputerRecord.ComputerName,
								   out safeComputerName,
								   out safeUserNamesFromFile);

							if (success)
							{
								// Builds root/forest/domain/computer/statusrequest.ovxgz, the same
								// layout that ProcessFile walks upward from.
								string file = Path.Combine(
									_RootFolder,
									safeForest,
									safeDomain,
									safeComputerName,
									CompressedStatusRequestFileName);

								if (File.Exists(file))
								{
									LogServerStatusTraceSources.StatusRequestTraceSource.TraceEvent(
										TraceEventType.Verbose,
										(int)LogServerStatusTraceEventId.General,
										"Found status request file '{0}'.",
										file);

									var fileInfo = new FileInfo(file);
									// Skips a file already queued, compared by exact FullName
									// string, so a file not reached in an earlier cycle is not
									// queued twice.
									if (_FileQueue.Any(fi => fi.FullName == fileInfo.FullName) == false)
									{
										LogServerStatusTraceSources.StatusRequestTraceSource.TraceEvent(
											TraceEventType.Verbose,
											(int)LogServerStatusTraceEventId.General,
											"Queuing status request file '{0}'.",
											fileInfo.FullName);
										_FileQueue.Enqueue(fileInfo);
									}
								}
							}
						}
					}

					// Process all status request files in queue
					for (int iA = 0; iA < _RecordsPerCycle; iA++)
					{
						FileInfo fileInfo = null;

						// Stops early when the queue is empty, so a cycle handles between zero and
						// _RecordsPerCycle files.
						if (_FileQueue.TryDequeue(out fileInfo) == false)
						{
							// No work to do
							break;
						}

						var sw = new Stopwatch();
						sw.Start();

						var success = false;
						try
						{
							var msg = string.Format(
								CultureInfo.InvariantCulture,
								Resources.StatusRequestReconcileForFile,
								fileInfo.FullName);
							LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, msg);

							// Exceptions from ProcessFile, including OperationCanceledException on
							// stop, are caught per file below, so one bad file does not end the
							// cycle.
							ProcessFile(fileInfo);

							msg = string.Format(
								CultureInfo.InvariantCulture,
								Resources.StatusRequestReconcileForFileComplete,
								fileInfo.FullName);
							LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, msg);

							success = true;
						}
						catch (Exception e)
						{
							var msg = string.Format(
								CultureInfo.InvariantCulture,
								Resources.StatusRequestReconcileForFileError,
								fileInfo.FullName,
								e.Message);
							LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, msg);
						}

						sw.Stop();

						// Timings are recorded for every ProcessFile call that returned without
						// throwing, including calls where ProcessFile logged a failure internally
						// and gave up.
						if (success)
						{
							LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.AverageStatusRequestFileProcessingTime, 1);
							LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.AverageStatusRequestFileProcessingTimeBase, sw.Elapsed.Ticks);
						}

						// Checked after each file, so a stop waits at most for the file in
						// progress.
						if (_CancellationToken.IsCancellationRequested)
						{
							break;
						}
					}

					Sleep();
				}
				catch (OperationCanceledException)
				{
					// Operation was canceled.
					break;
				}
				catch (OutOfMemoryException)
				{
					// OutOfMemoryException leaves the loop and faults the task, which leads to
					// OnFaulted through the continuation.
					throw;
				}
				catch (Exception e)
				{
					// Any other error is reported, and the loop goes on with the next cycle,
					// starting with its initial sleep.
					if (LogServerPerformanceCounter.MonitorIsConnected())
					{
						var errorMessage = string.Format(
							CultureInfo.InvariantCulture,
							Resources.StatusRequestFileReaderProcessingError,
							e.Message);
						LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);
					}
				}
			} // end of while
		}


		#endregion


		#region Sleep


		/// <summary>
		/// Sleep for the specified cycle duration 
		/// <see cref="StatusRequestFileReaderConfiguration.StatusRequestProcessingFrequencySeconds"/>.
		/// </summary>
		private void Sleep()
		{
			// The configured frequency is read again on every call.
			var duration = TimeSpan.FromSeconds(_Configuration.StatusRequestProcessingFrequencySeconds);

			Sleep(duration, _CancellationToken);
		}


		/// <summary>
		/// Sleep for the specified duration.
		/// </summary>
		/// <param name="duration">
		/// The amount of time to sleep.
		/// </param>
		/// <param name="token">
		/// A token that is used to instruct the sleep operation to end.
		/// </param>
		private void Sleep(TimeSpan duration, CancellationToken token)
		{
			using (var manualReset = new ManualResetEventSlim())
			{
				// The event is never set, so Wait blocks for the full duration and ends early only
				// by throwing OperationCanceledException when the token is cancelled.
				manualReset.Wait(duration, token);
			}
		}


		#endregion


		#region ProcessFile


		/// <summary>
		/// Processes the file that is in a specified file info object. 
		/// </summary>
		/// <param name="fileInfo">
		/// Contains the file to process.
		/// </param>
		private void ProcessFile(FileInfo fileInfo)
		{
			#region Validation

			if (fileInfo == null)
			{
				throw new ArgumentNullException("fileInfo");
			}

			#endregion

			// Kept so the compressed file can still be deleted after fileInfo is replaced by the
			// decompressed file.
			var origFile = fileInfo;

			string[] decompressedFiles = null;
			string[] messages = null;
			FileDecompressionError error = FileDecompressionError.Unknown;
			// Decompresses next to the source file; on failure the method returns without deleting
			// anything, so the compressed file stays and the next discovery pass finds it again.
			bool success = _FileCompressorService.TryDecompress(
				fileInfo.FullName,
				fileInfo.DirectoryName,
				out decompressedFiles,
				out messages,
				out error);

			if (!success)
			{
				LogServerPerformanceCounter.IncreasePerformanceCounter(
					PerfCounterName.InternalErrorsCsvProcessing,
					1);

				var errorMessage = string.Format(
					CultureInfo.InvariantCulture,
					Resources.StatusRequestFileReaderFileProcessingError,
					fileInfo.FullName,
					string.Concat("Error decompressing statusrequest.ovxgz. ", GetErrorString(messages)));

				LogServerStatusTraceSources.StatusRequestTraceSource.TraceEvent(
					TraceEventType.Error,
					(int)LogServerStatusTraceEventId.General,
					errorMessage);

				LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);

				return;
			}

			// Only the first decompressed file is read as CSV. If the array is empty, the
			// exception is not caught here and reaches the per-file catch in Work, so neither file
			// is deleted.
			fileInfo = new FileInfo(decompressedFiles[0]);

			try
			{
				var errorMessage = string.Format(
					CultureInfo.InvariantCulture,
					Resources.StatusRequestFileReaderFileProcessingStarting,
					fileInfo.FullName);

				LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);

				LogServerStatusTraceSources.StatusRequestTraceSource.TraceEvent(
					TraceEventType.Information,
					(int)LogServerStatusTraceEventId.General,
					errorMessage);

				// Recovers the names from the folder path: a file in root\F\D\C gives computer C,
				// domain D and forest F, matching the layout built in Work.
				var safeComputerFolderName = fileInfo.Directory.Name;
				var safeDomainFolderName = fileInfo.Directory.Parent.Name;
				var safeForestFolderName = fileInfo.Directory.Parent.Parent.Name;
				string computerNameFromFile = null;
				string domainFromFile = null;
				string forestFromFile = null;
				string[] usersFromFile = null;
				success = _NameConverter.TryGetOriginalActiveDirectoryFolderNames(
					safeForestFolderName,
					out forestFromFile,
					safeDomainFolderName,
					out domainFromFile,
					safeComputerFolderName,
					out computerNameFromFile,
					out usersFromFile);
				if (!success)
				{
					errorMessage = string.Format(
						CultureInfo.InvariantCulture,
						"Failed to get original active directory name parts.");
					throw new InvalidOperationException(errorMessage);
				}

				// The whole CSV is read into memory before it is parsed into records.
				var csv = File.ReadAllText(fileInfo.FullName);
				var records = _StatusRequestSerializer.GetRecords(csv);

				// The service's own token is passed so that a stop can cancel processing of a
				// large file.
				_StatusRequestProcessor.Process(records, forestFromFile, domainFromFile, computerNameFromFile, this._CancellationToken);

				LogServerPerformanceCounter.IncreasePerformanceCounter(
					PerfCounterName.FilesCsvProcessed,
					1);
			}
			catch (OperationCanceledException)
			{
				// Rethrown so that a stop ends processing; the deletions below are skipped and
				// both files stay on disk.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception e)
			{
				// Any other failure, including failed name recovery, is logged, and both files are
				// still deleted below, so a bad file is not retried.
				LogServerPerformanceCounter.IncreasePerformanceCounter(
					PerfCounterName.InternalErrorsCsvProcessing,
					1);

				var errorMessage = string.Format(
					CultureInfo.InvariantCulture,
					Resources.StatusRequestFileReaderFileProcessingError,
					fileInfo.FullName,
					e.Message);

				LogServerStatusTraceSources.StatusRequestTraceSource.TraceEvent(
					TraceEventType.Error,
					(int)LogServerStatusTraceEventId.General,
					errorMessage);

				LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);
			}

			// Each deletion has its own try, so failing to delete the decompressed file does not
			// prevent deleting the compressed one.
			try
			{
				// Delete the decompressed file.
				File.Delete(fileInfo.FullName);
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception e)
			{
				if (LogServerPerformanceCounter.MonitorIsConnected())
				{
					var errorMessage = string.Format(
						CultureInfo.InvariantCulture,
						Resources.StatusRequestFileReaderFileDeleteError,
						fileInfo.FullName,
						e.Message);
					LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);
				}
			}

			try
			{
				// Delete the compressed file.
				File.Delete(origFile.FullName);
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception e)
			{
				var errorMessage = string.Format(
					CultureInfo.InvariantCulture,
					Resources.StatusRequestFileReaderFileProcessingError,
					origFile.FullName,
					e.Message);

				LogServerStatusTraceSources.StatusRequestTraceSource.TraceEvent(
					TraceEventType.Error,
					(int)LogServerStatusTraceEventId.General,
					errorMessage);

				LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, errorMessage);
			}
		}

		/// <summary>
		/// Joins decompressor messages with "; ": ["a", "b"] gives "a; b", while null or empty
		/// input gives an empty string, leaving only the fixed prefix in the error text.
		/// </summary>
		private string GetErrorString(string[] errors)
		{
			if (errors == null || errors.Length == 0)
			{
				return string.Empty;
			}
			else
			{
				return string.Join("; ", errors);
			}
		}

		#endregion


		#region OnFaulted


		/// <summary>
		/// Handles the faulted event of the service.
		/// </summary>
		/// <param name="aggregateException">
		/// The exception that caused the faulted event.
		/// </param>
		private void OnFaulted(AggregateException aggregateException)
		{
			// Log error to monitor.
			try
			{
				// Each reporting step has its own try, so a failure in one still lets the others
				// run; only OutOfMemoryException escapes. IsStarted is not changed here.
				if (LogServerPerformanceCounter.MonitorIsConnected())
				{
					LogServerPerformanceCounter.SendMessageToMonitor((int)MessageLevel.Info, Resources.StatusRequestFileReaderServiceCriticalErrorMonitor);
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch
			{
				// Do nothing.
			}

			// Add critical error to event log.
			try
			{
				var exs = _ExceptionStringGenerator.GetExceptionString(aggregateException);
				var msg = string.Format(
					CultureInfo.InvariantCulture,
					Resources.StatusRequestFileReaderServiceCriticalErrorEventLog,
					exs);
				_EventLogWriter.Write(
					"Daltemex Moxie Log Server",
					msg,
					EventLogEntryType.Error,
					(EventLogArea)(int)LogServerEventLogArea.StatusRequestFileReaderService);
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch
			{
				// Do nothing.
			}

			try
			{
				OnFaulted();
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch
			{
				// Do nothing.
			}
		}


		#endregion

		#region Dispose


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the first call does anything; later calls are no-ops.
			if (_IsDisposed == false)
			{
				if (disposing)
				{
					// Stops a running service under the same lock as StopService, calling
					// OnStopService directly so that disposing an already stopped service does not
					// throw; with disposing false, only the flag is set.
					lock (_StartStopLock)
					{
						if (IsStarted)
						{
							OnStopService();
							IsStarted = false;
						}
					}
				}

				_IsDisposed = true;
			}
		}

		#endregion


		#endregion
	}
}
