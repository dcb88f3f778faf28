/*
 * Keeps this application registered with an external monitor process over the named pipe
 * "MonitorPipeServer", using a timer-driven state machine. Each DispatcherTimer tick assigns
 * _NextMonitorState to MonitorState, and that setter does the state's work. The helpers it calls
 * then set _NextMonitorState to choose what the following tick does. StartingMonitor finds or
 * launches the monitor, Initializing connects and registers, and Active sends a heartbeat on each
 * tick of the repeating 5-second timer left running from Initializing. A failed send falls back to
 * Initializing and a failed registration to StartingMonitor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Forms;
// using Daltemex.AppATGs; (kept out: that namespace is not shipped in the suite and nothing of it is used here)
using Daltemex.Diagnostics;
using Daltemex.ErrorHandling;
using Application = System.Windows.Forms.Application;

namespace Daltemex.Common
{
	public class TelvidorMonitor
	{
		/// <summary>
		/// Command codes are written into pipe messages as decimal "command=" values.
		/// </summary>
		private const int TelvidorMonInitiate = 1;
		private const int TelvidorMonACK = 2;

		private const int TelvidorMonHeartbeat = 3;

		private const int TelvidorMonUpgrade = 4;
		private const int TelvidorMonUpgradeAndTerminate = 5;

		private const int TelvidorMonInitiateDirect = 6;
		private const int TelvidorMonInitiateDirectACK = 7;

		private const int TelvidorMonDisableMonitoring = 8;

		private const string MONITOR = "TelvidorMonitor";
		private const string MONITOR_CLASS = "TfrmMain";
		private const string MONITOR_TITLE = "Daltemex Monitor";
		private const string _PipeName = "MonitorPipeServer";

		private readonly IntPtr _Handle;
		private IntPtr _MonitorHandle;
		private int _Counter;
		private DispatcherTimer _Timer;
		private NamedPipeClientStream pipeClient;
		private string _ApplicationName = string.Empty;

		public enum MonitorStates
		{
			Inactive = 0,
			StartingMonitor = 1,
			Initializing = 2,
			Active = 3
		}
		private event EventHandler _StartingMonitorFailed;
		public event EventHandler StartingMonitorFailed
		{
			add => _StartingMonitorFailed += value;
			remove => _StartingMonitorFailed -= value;
		}
		private event EventHandler _InitializationFailed;
		public event EventHandler InitializationFailed
		{
			add => _InitializationFailed += value;
			remove => _InitializationFailed -= value;
		}

	    private string _MonitorPath;
		public string MonitorPath
		{
			get => _MonitorPath;
		    set => _MonitorPath = value;
		}
		private bool _StartMonitor;
		public bool StartMonitor
		{
			get => _StartMonitor;
		    set => _StartMonitor = value;
		}

		private MonitorStates _MonitorState;
		/// <summary>
		/// The state the next timer tick will enter; helper methods overwrite it to steer the
		/// machine.
		/// </summary>
		MonitorStates _NextMonitorState;
		public MonitorStates MonitorState
		{
			get => _MonitorState;
		    set
			{
				_MonitorState = value;
				switch (_MonitorState)
				{
					case MonitorStates.Inactive:
						StopTimer();
						return;
					case MonitorStates.StartingMonitor:
						StopTimer();
						// When the monitor is already running, LaunchingMonitor switches to
						// Initializing itself and returns false, so the 10-second retry timer is
						// not started over the 5-second one.
						if (LaunchingMonitor())
						{
							StartTimer(10);
						}
						return;
					case MonitorStates.Initializing:
						StopTimer();
						InitializeMonitoring();
						StartTimer(5);
						return;
					case MonitorStates.Active:
						// A failed heartbeat overrides the Initializing fallback that SendPipe
						// set, forcing a full process check on the next tick.
						if (!ContactMonitor())
						{
							_NextMonitorState = MonitorStates.StartingMonitor;
						}
						return;
				}
			}
		}

		public bool Enabled
		{
			get => _MonitorState != MonitorStates.Inactive;
		    set
			{
				if (value)
				{
					if (_MonitorState == MonitorStates.Inactive)
					{
						if (_StartMonitor)
						{
							_NextMonitorState = MonitorStates.StartingMonitor;
						}
						else
						{
							_NextMonitorState = MonitorStates.Initializing;
						}
						// TelvidorMonInitiate is 1, so the first tick comes one second after
						// enabling.
						StartTimer(TelvidorMonInitiate);
					}
				}
				else
				{
					if (_MonitorState != MonitorStates.Inactive)
					{
						// Tells the monitor to stop watching before the timer is stopped. If that
						// send fails, the fallback state it sets is never reached, because no
						// timer remains.
						DoDisableMonitoring();
					}
					MonitorState = MonitorStates.Inactive;
					StopTimer();
				}
			}
		}

		public static IntPtr MonitorProcessRunning()
		{
			Process[] ProcessArray = Process.GetProcesses();

			// Processes whose name or module info cannot be read, for example when access is
			// denied, throw and are skipped by the empty catch. A process matches only if it is
			// named "Monitor", case-insensitively, and its file's company name is "Daltemex".
			foreach (Process ServProcess in ProcessArray)
			{
				try
				{
					if (!string.IsNullOrEmpty(ServProcess.ProcessName))
					{
						if (string.Compare("Monitor", ServProcess.ProcessName, true) == 0)
						{
							if (null != ServProcess.MainModule
								&& null != ServProcess.MainModule.FileVersionInfo)
								{
									if (string.Compare("Daltemex", ServProcess.MainModule.FileVersionInfo.CompanyName, true) == 0)
								{
									return ServProcess.Handle;
								}
							}
						}
					}
				}
				catch (Exception)
				{}
			}
			return IntPtr.Zero; // Process not found
		}

		public TelvidorMonitor(IntPtr Handle, string applicationName)
		{
			CreatePipeClient();
			_Handle = Handle;
			_MonitorHandle = IntPtr.Zero;
			_MonitorState = MonitorStates.Inactive;
			_NextMonitorState = MonitorStates.StartingMonitor;
			_ApplicationName = applicationName;
		}

		void CreatePipeClient()
		{
			pipeClient = new NamedPipeClientStream(".", _PipeName, PipeDirection.InOut);
		}

		void timer_Tick(object sender, EventArgs e)
		{
			MonitorState = _NextMonitorState;
		}

		void StartTimer(int seconds)
		{
			if (_Timer != null)
			{
				StopTimer();
			}
			_Timer = new DispatcherTimer();
			// The interval is in whole seconds, and the timer repeats until StopTimer is called.
			_Timer.Interval = new TimeSpan(0, 0, seconds);
			_Timer.Tick += timer_Tick;
			_Timer.Start();
		}

		void StopTimer()
		{
			if (_Timer != null)
			{
				// Unhooking the handler ensures a stopped, discarded timer can never change the
				// state again.
				_Timer.Tick -= timer_Tick;
				_Timer.Stop();
				_Timer.IsEnabled = false;
			}
			_Timer = null;
		}

	    public bool MonitorRunning()
		{
			_MonitorHandle = MonitorProcessRunning();
			if (_MonitorHandle != IntPtr.Zero)
			{
				_ireportStartCount = 0;
			}
			return _MonitorHandle != IntPtr.Zero;
	    }

		/// <summary>
		/// Counts launch attempts through IReport since the monitor was last seen. MonitorRunning
		/// resets it, and after two attempts LaunchingMonitor starts the executable directly.
		/// </summary>
		int _ireportStartCount = 0;

		bool LaunchingMonitor()
	    {
			if (MonitorRunning())
			{
				MonitorState = MonitorStates.Initializing;
				return false;
			}
			if (string.IsNullOrEmpty(_MonitorPath))
			{
				_MonitorPath = Assembly.GetExecutingAssembly().Location;
				// Uses the executing assembly's folder. For example, a location ending in
				// "\Lib.dll" becomes the same folder plus "\Monitor.exe".
				_MonitorPath = _MonitorPath.Substring(0, _MonitorPath.LastIndexOf("\\", StringComparison.Ordinal)) + "\\Monitor.exe";
			}

			if (_ireportStartCount >= 2)
				StartMonitorViaProcess();
			else
				StartMonitorViaIReport();

			return true;
		}

		void StartMonitorViaProcess()
		{
			// A missing file does nothing here, so StartingMonitor simply retries 10 seconds
			// later.
			if (File.Exists(_MonitorPath))
			{
				var process = new Process();
				try
				{
					process.StartInfo.FileName = Path.GetFullPath(_MonitorPath);

					var path = Path.GetFullPath(_MonitorPath);
					path = path.Substring(0, path.LastIndexOf("\\", StringComparison.Ordinal));

					// The monitor runs with its own folder as working directory.
					process.StartInfo.WorkingDirectory = path;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.CreateNoWindow = false;
					process.Start();
				}
				catch (InvalidOperationException)
				{
					OnStartingMonitorFailed();
				}
				catch (System.ComponentModel.Win32Exception)
				{
					OnStartingMonitorFailed();
				}
			}
		}

		void StartMonitorViaIReport()
		{
			IReport.RestartApplication(0, _MonitorPath, string.Empty);
			_ireportStartCount++;
		}

		static uint MakeUInt(ushort low, ushort high)
		{
			// Puts low in bits 0–15 and high in bits 16–31. For example, low 0x0001 and high
			// 0x0002 give 0x00020001.
			return (uint)low | (uint)high << 16;
		}

		public static byte[] StrToByteArray(string str)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetBytes(str);
		}

		bool SendPipe(string msg)
		{
			if (pipeClient.IsConnected)
			{
				try
				{
					byte[] bytes = StrToByteArray(msg);
					// The message is written as raw UTF-8 bytes, with no length prefix or
					// delimiter.
					pipeClient.Write(bytes, 0, bytes.Length);
					return true;
				}
				catch
				{
					// The broken stream is discarded and replaced with a fresh, unconnected
					// client, so that Initializing can connect again.
					pipeClient.Close();
					pipeClient = null;
					CreatePipeClient();

					_NextMonitorState = MonitorStates.Initializing;

					return false;
				}
			}

			_NextMonitorState = MonitorStates.Initializing;

			return false;
		}

		void RegisterApplication()
		{
			// Produces, for example, "command=1","handle=…","filename=…","name=…", with each pair
			// quoted and separated by commas.
			if (SendPipe(string.Format("\"command={0:d}\",\"handle={1}\",\"filename={2}\",\"name={3}\"",TelvidorMonInitiate, _Handle, Application.ExecutablePath, _ApplicationName)))
			{
				_NextMonitorState = MonitorStates.Active;
				return;
			}
			_NextMonitorState = MonitorStates.StartingMonitor;
		}

		void InitializeMonitoring()
		{
			if (!MonitorRunning())
			{
				_NextMonitorState = MonitorStates.StartingMonitor;
				return;
			}

			if (!pipeClient.IsConnected)
			{
				try
				{
					// Waits at most 200 ms. On timeout, the exception is swallowed and
					// _NextMonitorState is left unchanged, so the following tick retries from that
					// state.
					pipeClient.Connect(200);
					RegisterApplication();
				}
				catch (Exception)
				{ }
			}
			else
				RegisterApplication();
		}

		bool ContactMonitor()
		{
			return DoHeartBeat();
		}

		bool DoHeartBeat()
		{
			return SendPipe(string.Format("\"command={0:d}\",\"handle={1}\"", TelvidorMonHeartbeat, _Handle));
		}

		bool DoDisableMonitoring()
		{
			return SendPipe(string.Format("\"command={0:d}\",\"handle={1}\"", TelvidorMonDisableMonitoring, _Handle));
		}

		void OnStartingMonitorFailed()
		{
			// Handlers receive null instead of EventArgs.Empty.
			_StartingMonitorFailed?.Invoke(this, null);
		}

		void OnInitializationFailed()
		{
			_InitializationFailed?.Invoke(this, null);
		}
	}
}
