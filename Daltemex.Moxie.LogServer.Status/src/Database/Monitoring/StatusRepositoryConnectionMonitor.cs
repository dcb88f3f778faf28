/*
 * Subscribes to a status repository's connection success and failure events and reports changes of
 * state: the first failure after a success, and the first success after a failure, go to the event
 * log. StartMonitor attaches both handlers and StopMonitor detaches them, each under one lock and
 * each throwing if the monitor is already in the requested state. The handlers also send messages
 * to a connected performance monitor and count failures in a performance counter, and they swallow
 * every exception except OutOfMemoryException.
 */
using System;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.LogServer.PerformanceCounters;


namespace Daltemex.Moxie.LogServer.Status.Database.Monitoring
{
	public class
		StatusRepositoryConnectionMonitor :
		IStatusRepositoryConnectionMonitor
	{
		private readonly
			IStatusRepositoryConnectionMonitorable
			_Monitorable;

		private readonly
			IEventLogWriter
			_EventLogWriter;

		private readonly
			String
			_ApplicationName;

		private readonly
			String
			_ConnectionSucceededMessage;

		private readonly
			String
			_ConnectionFailedMessage;

		private Boolean _IsStarted;
		public
			Boolean
			IsStarted
		{
			get
			{
				return
					_IsStarted;
			}

			private set
			{
				_IsStarted =
					value;
			}
		}

		public
			Boolean
			LastConnectionSucceeded
		{
			get
			{
				return
					_LastConnectionSucceeded;
			}

			private set
			{
				_LastConnectionSucceeded =
					value;
			}
		}

		private readonly object
			_StartStopLock =
				new object();

		/// <summary>
		/// Starts true, so a success before any failure logs nothing and the first failure is
		/// reported.
		/// </summary>
		private Boolean _LastConnectionSucceeded = true;

		private
			StatusRepositoryConnectionMonitor()
		{}

		/// <summary>
		/// Convenience constructor that writes to a new EventLogWriter; the other constructor
		/// accepts any IEventLogWriter.
		/// </summary>
		public
			StatusRepositoryConnectionMonitor(
				IStatusRepositoryConnectionMonitorable monitorable,
				String applicationName,
				String connectionSucceededMessage,
				String connectionFailedMessage) :
			this(
				monitorable,
				new EventLogWriter(),
				applicationName,
				connectionSucceededMessage,
				connectionFailedMessage)
		{ }

		public
			StatusRepositoryConnectionMonitor(
				IStatusRepositoryConnectionMonitorable monitorable,
				IEventLogWriter eventLogWriter,
				String applicationName,
				String connectionSucceededMessage,
				String connectionFailedMessage)
		{
			if(monitorable == null)
			{
				throw
					new ArgumentNullException(
						"monitorable");
			}

			if(eventLogWriter == null)
			{
				throw
					new ArgumentNullException(
						"eventLogWriter");
			}

			if(applicationName == null)
			{
				throw
					new ArgumentNullException(
						"applicationName");
			}

			if(connectionSucceededMessage == null)
			{
				throw
					new ArgumentNullException(
						"connectionSucceededMessage");
			}

			if(connectionFailedMessage == null)
			{
				throw
					new ArgumentNullException(
						"connectionFailedMessage");
			}


			_Monitorable =
				monitorable;

			_EventLogWriter =
				eventLogWriter;

			_ApplicationName =
				applicationName;

			_ConnectionSucceededMessage =
				connectionSucceededMessage;

			_ConnectionFailedMessage =
				connectionFailedMessage;
		}

		public
			void
			StartMonitor()
		{
			// Checked once without the lock to fail fast, then again inside it, because another
			// thread may start the monitor between the two checks; without the second check both
			// threads would attach the handlers and each event would be handled twice.
			if(IsStarted)
			{
				throw
					new InvalidOperationException(
						"StatusRepositoryConnectionMonitor already started.");
			}

			lock (_StartStopLock)
			{
				if (IsStarted)
				{
					throw
						new InvalidOperationException(
							"StatusRepositoryConnectionMonitor already started.");
				}

				_Monitorable.StatusRepositoryConnectionSucceeded +=
					_Monitorable_StatusRepositoryConnectionSucceeded;

				_Monitorable.StatusRepositoryConnectionFailed +=
					_Monitorable_StatusRepositoryConnectionFailed;

				IsStarted =
					true;
			}
		}

		public
			void
			StopMonitor()
		{
			if(!IsStarted)
			{
				throw
					new InvalidOperationException(
						"StatusRepositoryConnectionMonitor already stopped.");
			}

			lock (_StartStopLock)
			{
				if (!IsStarted)
				{
					throw
						new InvalidOperationException(
							"StatusRepositoryConnectionMonitor already stopped.");
				}

				_Monitorable.StatusRepositoryConnectionSucceeded -=
					_Monitorable_StatusRepositoryConnectionSucceeded;

				_Monitorable.StatusRepositoryConnectionFailed -=
					_Monitorable_StatusRepositoryConnectionFailed;

				IsStarted =
					false;
			}
		}

		private
			void
			_Monitorable_StatusRepositoryConnectionSucceeded(
				Object sender,
				EventArgs e)
		{
			try
			{
				// Only a failure-to-success transition is logged and sent to the monitor; repeated
				// successes do nothing.
				if(!LastConnectionSucceeded)
				{
					LastConnectionSucceeded =
						true;

					_EventLogWriter.Write(
						_ApplicationName,
						_ConnectionSucceededMessage,
						System.Diagnostics.EventLogEntryType.Information,
						EventLogArea.ReportingJob);

					if(LogServerPerformanceCounter.MonitorIsConnected())
					{
						LogServerPerformanceCounter.SendMessageToMonitor(0, _ConnectionSucceededMessage);
					}

				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch
			{}
		}

		private
			void
			_Monitorable_StatusRepositoryConnectionFailed(
				Object sender,
				EventArgs e)
		{
			try
			{
				// The event log entry is written only on a success-to-failure transition, but the
				// monitor message and the StatusInsertionFails counter below run on every failure;
				// three failures in a row give one log entry, three monitor messages and a counter
				// rise of 3.
				if (LastConnectionSucceeded)
				{
					LastConnectionSucceeded =
						false;

					_EventLogWriter.Write(
						_ApplicationName,
						_ConnectionFailedMessage,
						System.Diagnostics.EventLogEntryType.Error,
						EventLogArea.Communication);
				}

				if (LogServerPerformanceCounter.MonitorIsConnected())
				{
					LogServerPerformanceCounter.SendMessageToMonitor(0, _ConnectionFailedMessage);
				}

				LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusInsertionFails, 1);
            }
			catch (OutOfMemoryException)
			{ 
				throw;
			}
			catch
			{}
		}
	}
}
