/*
 * Keeps a bounded in-memory queue of the most recent trace lines and rewrites the whole file from
 * that queue shortly after new messages arrive. The first message loads the tail of any existing
 * file and adds a process start line, on the thread pool. Each message is then timestamped, queued
 * and trimmed to the limit, and it schedules one delayed write if none is pending. Close writes at
 * once and sets a flag so later scheduled writes do nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Daltemex.Diagnostics
{

	/// <summary>
	/// This class will save the last 1000 messages into a log circular file
	/// </summary>
	public sealed class CircularTraceFile
	{
		private const long DefaultMaxEvents = 1000;
		/// <summary>
		/// Task.Delay takes milliseconds, so a pending write runs about two seconds after the
		/// message that scheduled it.
		/// </summary>
		private const int FileUpdateSecondsDelay = 2000;
		
		private readonly object _initLock = new object();
		private readonly object _writerLock = new object();
		private readonly long _maxNumberOfEvents = DefaultMaxEvents;
		private readonly ConcurrentQueue<string> _eventList = new ConcurrentQueue<string>();
		private readonly string _filePath;
		
		private static int ProcessId;
		private static string ProcessName;
						
		private Task _writeAction;
		private bool _isInitialiazed;
		private bool _isClosed;

		public long MaxNumberOfEvents
		{
			get { return _maxNumberOfEvents; }
		}

		public string FilePath
		{
			get { return _filePath; }
		}

		public long EventCount
		{
			get { return _eventList.Count; }
		}

		public CircularTraceFile(string path)
		{
			_filePath = path;
		}

		public void TraceInformation(string message)
		{
			ProcessMessage(message, EventType.Info);
		}

		public void TraceError(string message)
		{
			ProcessMessage(message, EventType.Error);
		}

		public void Close()
		{
			lock (_writerLock)
			{
				WriteToFile();
				_isClosed = true;
			}
		}

		/// <summary>
		/// Callers of TraceInformation and TraceError return without waiting, so a message may be
		/// queued after they return.
		/// </summary>
		private async void ProcessMessage(string message, EventType eventType)
		{
			if (!_isInitialiazed)
			{
				var isInitializedSuccesfully = await Task.Run(() => EnsureInitialized()).ConfigureAwait(false);

				if (!isInitializedSuccesfully)
				{
					return;
				}
			}

			var date = DateTimeOffset.Now.ToString("yyyy/MM/dd hh:mm:ss");
			var eventString = $"{date}\t{eventType}\t{message}";

			_eventList.Enqueue(eventString);

			// Each call adds one line, so one dequeue holds the limit: 1001 queued lines drop back
			// to 1000.
			if (_eventList.Count > _maxNumberOfEvents)
			{
				string unused;
				_eventList.TryDequeue(out unused);
			}

			// Only one write is pending at a time, and messages that arrive during the delay go
			// out with it, because WriteToFile saves the whole queue.
			if (_writeAction == null)
			{
				_writeAction = Task.Delay(FileUpdateSecondsDelay).ContinueWith(t => WriteToFile());
			}
		}

		private void WriteToFile()
		{
			try
			{
				// Clearing this first lets a message that arrives during the write schedule
				// another pass.
				_writeAction = null;
				lock (_writerLock)
				{
					if (_isClosed) return;

					// The file is overwritten, not appended, so it holds exactly the queued lines,
					// oldest first.
					File.WriteAllLines(_filePath, _eventList.ToArray());
				}
			}
			catch (Exception e)
			{
				Trace.TraceError("Circular Trace File WriteToFile {0} Error: {1}", _filePath, e);
			}
		}

		internal bool EnsureInitialized()
		{
			var initialized = true;

			if (!_isInitialiazed)
			{
				lock (_initLock)
				{
					// This is checked again under the lock so that only one thread loads the file
					// and adds the start line.
					if (!_isInitialiazed)
					{
						try
						{
							InitializeStateFromExistingFile();
							EnsureProcessStartMessage();
							initialized = true;
							_isInitialiazed = true;
						}
						catch (Exception e)
						{
							Trace.TraceError("Circular Trace File EnsureInitialized {0} Error: {1}", _filePath, e);
						}
					}
				}
			}

			return initialized;
		}

		private void InitializeStateFromExistingFile()
		{
			if (File.Exists(_filePath))
			{
				var maxNumberOfEvents = _maxNumberOfEvents;
				var lines = File.ReadAllLines(_filePath);
				long startLine = 0;

				// For example, with 1500 existing lines and a limit of 1000, startLine is 500 and
				// the last 1000 lines are loaded.
				if (lines.Length > maxNumberOfEvents)
				{
					startLine = lines.LongLength - maxNumberOfEvents;
				}

				for (var i = startLine; i < lines.LongLength; i++)
				{
					_eventList.Enqueue(lines[i]);
				}
			}

			// The id and name are static, so they are read once and shared by all instances, and
			// the Process object is disposed after reading them.
			if (ProcessName == null)
			{
				var process = Process.GetCurrentProcess();
				try
				{
					ProcessId = process.Id;
					ProcessName = process.ProcessName;
				}
				finally
				{
					process.Dispose();
				}
			}
		}

		private void EnsureProcessStartMessage()
		{
			var startString = string.Format("{0} Start logging for Process id {1}", DateTimeOffset.Now.ToString("yyyy/MM/dd hh:mm:ss"), ProcessId);
			_eventList.Enqueue(startString);
		}

		private static Encoding GetEncodingWithFallback(Encoding encoding)
		{
			// Get a copy of the encoding.
			var newEncoding = (Encoding) encoding.Clone();

			// Set the EncoderFallback for substituting ? characters for unknown characters.
			newEncoding.EncoderFallback = EncoderFallback.ReplacementFallback;
			newEncoding.DecoderFallback = DecoderFallback.ReplacementFallback;

			return newEncoding;
		}
	}
}
