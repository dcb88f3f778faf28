using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Daltemex.Diagnostics
{
	/// <summary>
	/// Hooks unhandled exceptions, writes an XML report under the common application data folder,
	/// prunes old reports, optionally starts the reporter, then kills the process.
	/// </summary>
	public static class ExceptionHandler
	{
		const bool WaitTillReportingComplete = true;		
		static readonly string _SaveFolder;

		static Process _CurrentProcess;
		static string _ErrorReportLocation;		
		static bool _Silent;
		static bool _Restart;
		static bool _IsService;
		static string _ApplicationInformation;
		static string _StartArguments;

		[DllImport("user32.dll")]
		static extern int FindWindow(string className, string windowText);
		[DllImport("user32.dll")]
		static extern int FindWindowEx(IntPtr parentHwnd, IntPtr childAfterHwnd, IntPtr className, string windowText);
		[DllImport("user32.dll")]
		static extern int ShowWindow(int hwnd, int command);

		public static int MaxErrorFiles { get; set; }

		public static bool SendReport { get; set; }

		static ExceptionHandler()
		{
			IReport.Setup();

			SendReport = true;
			MaxErrorFiles = 100;

			// Resolved once in the static constructor, so the folder is fixed per entry assembly
			// for the life of the process.
			_SaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Daltemex\System\" + Assembly.GetEntryAssembly().GetName().Name;
		}

		/// <summary>
		/// Initialize exception handler
		/// </summary>
		public static void InitializeApplication(string applicationLocation, bool restart, bool silent)
		{
            InitializeApplication(applicationLocation, restart, silent, null);
		}

        /// <summary>
        /// Initialize exception handler
        /// </summary>
        /// <param name="startArguments">application startup arguments</param>
        public static void InitializeApplication(string applicationLocation, bool restart, bool silent, string startArguments)
        {
            _ApplicationInformation = applicationLocation;
            _Restart = restart;
            // Application mode keeps the caller's restart and silent choices; only service mode
            // forces both to true.
            _IsService = false;
            _Silent = silent;
            _StartArguments = startArguments;

            Initialize();
        }
        
		/// <summary>
		/// Initialioze exception service
		/// </summary>
		public static void InitializeService(string serviceName)
		{
			_ApplicationInformation = serviceName;
			_Restart = true;
			_IsService = true;
			_Silent = true;

			Initialize();
		}

		public static void DisableHandling()
		{
			AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

			// Mirrors Initialize, which only subscribes to ThreadException in an interactive
			// session, so the unsubscribe follows the same rule.
			if (SystemInformation.UserInteractive == true)
			{
				Application.ThreadException -= Application_ThreadException;
			}
		}

		public static XDocument LogException(Exception e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");

			}

            XDocument xDoc = new XDocument(
                 new XDeclaration("1.0", "UTF-8", "yes"),
                 new XElement("ExceptionLog", ExceptionSerializer.Serialize(e)));

            return xDoc;
		}

		/// <summary>
		/// Initialize exception handler to hook exceptions
		/// </summary>
		static void Initialize()
		{
			// Captured here so ProcessException can kill this process and pass its id to the
			// application reporter.
			_CurrentProcess = Process.GetCurrentProcess();

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			// Make sure we have a user before we subscribe to the Application_ThreadException
			if (SystemInformation.UserInteractive == true)
			{
				Application.ThreadException += Application_ThreadException;
			}
		}

		static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			ProcessException(e.Exception);
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception exception = e.ExceptionObject as Exception;

			ProcessException(exception);
		}

		/// <summary>
		/// Public so callers can route caught exceptions through the same report-and-kill path; a
		/// null exception is ignored.
		/// </summary>
		public static void ProcessException(Exception exception)
		{
			if (exception != null)
			{
				if (!LookForIgnoredExceptions(exception))
				{
					// clear data to not mess with the serializer
					// it can cause crash and doesn't send the XML exception report
					exception.Data.Clear();

					// With a debugger attached nothing is written and the process is not killed,
					// so the exception reaches the debugger.
					if (Debugger.IsAttached == false)
					{
						ManualResetEvent finished = new ManualResetEvent(false);

						// Report is built on a separate thread so a hang in serialization or disk
						// I/O cannot stall shutdown past the wait below.
						Thread threadErrorReport = new Thread(CreateXmlError);

						threadErrorReport.Start(new object[] { exception, finished });

						// Reporting starts only if the report finished within 10 seconds;
						// otherwise _ErrorReportLocation may not point at this crash's file.
						if (finished.WaitOne(TimeSpan.FromSeconds(10)) && SendReport)
						{
							StartErrorReporting();
						}						

						// kill process
						try
						{	
							// Kill ends the process unconditionally; InvalidOperationException is
							// raised if the process has already exited.
							_CurrentProcess.Kill();

							// show taskbar
							ShowTaskBar();
						}
						catch (InvalidOperationException)
						{
							// do nothing
						}

					}
				}
			}
		}

		static bool LookForIgnoredExceptions(Exception exception)
		{
			// This exception tends to swamp the logs on a bunch of customer sites... we can deal with it later, this is mostly a catch all for unexpected exceptions that could be indicative of real problems	
			// Copied from the DataServer. This was brought up over 2 years ago to customer services, but after discussions with CS and the team, was decided to not log this exception
			if (exception.Message.Equals("Media instance is not initialized"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Services are reported by name with no start arguments; applications also pass the
		/// process id and start arguments so the reporter can restart them.
		/// </summary>
		static void StartErrorReporting()
		{
            if (_IsService == true)
            {
                IReport.SendServiceErrorReport(_ErrorReportLocation, _Silent, _ApplicationInformation, null);
            }
            else
            {
                IReport.SendApplicationErrorReport(_ErrorReportLocation, _Silent, _CurrentProcess.Id, _ApplicationInformation, _StartArguments);
            }
		}

		/// <summary>
		/// Cleanup old exceptions
		/// </summary>
		static void CleanupOldExceptions()
		{
			// A MaxErrorFiles of zero or below turns pruning off.
			if (MaxErrorFiles > 0)
			{
				// get exception files
				string[] files = Directory.GetFiles(_SaveFolder, "Exception*");

				// get extra
				int extra = files.Length - MaxErrorFiles;

				// Collects the extra oldest files in a small sorted buffer. For 105 files and
				// MaxErrorFiles 100, the 5 oldest by creation time are deleted.
				if (extra > 0)
				{
					// store delete items
					FileDateTime[] items = new FileDateTime[extra];

					// iterate files
					foreach (string file in files)
					{
						try
						{
							// Each file is carried down the buffer, swapping with any newer entry,
							// so items stays ordered oldest first and the newest candidates fall
							// off the end.
							FileDateTime fileDateTime = new FileDateTime(file, File.GetCreationTime(file));

							// iterate max error count
							for (int i = 0; i < extra; i++)
							{
								// check values
								if (items[i] == null)
								{
									items[i] = fileDateTime;
									break;
								}
								else if (fileDateTime.DateTime < items[i].DateTime)
								{
									FileDateTime temp = items[i];
									items[i] = fileDateTime;
									fileDateTime = temp;
								}
							}
						}
						catch (FormatException)
						{
						}
					}

					// iterate extra items
					for (int i = 0; i < extra; i++)
					{
						try
						{
							// delete files
							File.Delete(items[i].Filename);
						}
						catch
						{
						}
					}
				}
			}
		}

        static void SaveExceptionDocument(XDocument xDoc)
		{
            // exceptions are saved to this location so that we can monitor when they are created
            if (Directory.Exists(_SaveFolder) == false)
			{
				Directory.CreateDirectory(_SaveFolder);
			}        

			// Millisecond timestamp keeps names distinct and matches the Exception* pattern used
			// by cleanup, e.g. Exception_2020-01-31 13.05.07.123.xml.
			string filename = Path.Combine(_SaveFolder, string.Format("Exception_{0}.xml", DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff")));

			xDoc.Save(filename);

			// Save 
			_ErrorReportLocation = filename;
		}

		/// <summary>
		/// Thread entry; obj is the array built in ProcessException with the exception first and
		/// the wait handle second.
		/// </summary>
		static void CreateXmlError(object obj)
		{
			object[] exceptionAndHandle = obj as object[];

            Exception e = exceptionAndHandle[0] as Exception;

			ManualResetEvent finished = exceptionAndHandle[1] as ManualResetEvent;

			try
			{
				XDocument xDoc = LogException(e);

				SaveExceptionDocument(xDoc);

				// remove old files
				CleanupOldExceptions();
			}
			catch (Exception exception)
			{
				Trace.WriteLine("Failed to create error report: " + exception.GetType().Name + ", " + exception.Message);
				Trace.WriteLine(exception.StackTrace);
			}
			finally
			{
				// Signalled in finally so the waiting thread never blocks for the full timeout
				// when report creation throws.
				finished.Set();
			}            
		}

		/// <summary>
		/// Function kept in case we need to work with task bars
		/// </summary>
		static void ShowTaskBar()
		{
			int hwnd = FindWindow("Shell_TrayWnd", "");

			if (hwnd != 0)
			{
				ShowWindow(hwnd, 1);
			}

			hwnd = FindWindowEx((IntPtr)0, (IntPtr)0, (IntPtr)49175, null);

			if (hwnd != 0)
			{
				ShowWindow(hwnd, 0);
			}
		}

		class FileDateTime
		{
			public FileDateTime(string filename, DateTime dateTime)
			{
				Filename = filename;
				DateTime = dateTime;
			}

			public string Filename;
			public DateTime DateTime;
		}
	}
}
