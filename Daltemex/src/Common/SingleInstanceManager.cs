namespace Daltemex.Common
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;

	using Daltemex.Diagnostics;

	/// <summary>
	/// Finds or closes other running copies of this executable.
	/// </summary>
	public static class SingleInstanceManager
	{
		/// <summary>
		/// Retrieve a reference for an existing process for any external executable running on the box.
		/// </summary>
		/// <returns>The matching process, or null if none is running.</returns>
		public static Process GetExistingProcess()
		{
			Process currentProcess = Process.GetCurrentProcess();

			// First try to get existing path information.  If we can't get it under certain
			// conditions or security, just grab the main module and get the filename instead.
			ProcessInformation currentProcessInformation;
			// The process's own MainModule is readable, so it serves as a fallback path.
			if (!ComputerDiagnostics.TryGetProcessInformation(currentProcess.Id, out currentProcessInformation))
			{
				currentProcessInformation = new ProcessInformation()
					{
						ExecutablePath = currentProcess.MainModule.FileName
					};
			}

			// Search existing process information for a process with the same name as ours.
			Process[] allProcesses = Process.GetProcesses();
			foreach (Process process in allProcesses)
			{
				// Only processes with the same name are candidates; the path check below tells
				// apart copies installed elsewhere.
				if (String.Compare(process.ProcessName, currentProcess.ProcessName, true) != 0)
					continue;

				// Ignore the current process!
				if (currentProcess.Id == process.Id)
					continue;

				// Its a match, see if we can get its specific information
				try
				{
					ProcessInformation thisProcessInfo;
					// A process whose information cannot be read, without throwing, is skipped
					// rather than treated as a match.
					if (ComputerDiagnostics.TryGetProcessInformation(process.Id, out thisProcessInfo))
					{
						// Compare the executable path.
						if (String.Compare(thisProcessInfo.ExecutablePath, currentProcessInformation.ExecutablePath, true) == 0)
							return process;
					}
				}
				catch (Win32Exception)
				{
					/*
					 * The following exception is expected when trying to exactly identify another running process due to
					 * permissions on the other process:
					 * 
					 * System.ComponentModel.Win32Exception (0x80070005): Access is denied
					 * 
					 * In this case, assume the other process is the right one since at least the names are the same.  If
					 * someone is running two instances of the exe in different locations, it'll be denied anyway because
					 * the other instance will have exclusive access to the database when we try to start up.
					 */

					return process;
				}
			}

			return null;
		}
		/// <summary>
		/// Asks, but does not force, same-directory processes whose file description matches ours
		/// to close their main window.
		/// </summary>
		public static void KillExistingProcesses(string processFileName)
		{
			var path = Path.GetDirectoryName(processFileName);
			Process currentProcess = Process.GetCurrentProcess();
			var moxieName = currentProcess.MainModule.FileVersionInfo.FileDescription;
			Process[] allProcesses = Process.GetProcesses();
			foreach (Process process in allProcesses)
			{
				string name = string.Empty;
				try
				{
					// Reading MainModule of another process can throw, for example for system or
					// other-bitness processes; the outer catch skips them.
					name = process.MainModule.FileName;
					if (currentProcess.Id != process.Id)
					{
						if (String.Compare(Path.GetDirectoryName(name), path, true) == 0)
						{
							var hasMoxieName = process.MainModule != null && 
							                   process.MainModule.FileVersionInfo != null && 
							                   !string.IsNullOrEmpty(process.MainModule.FileVersionInfo.FileDescription);
							// Without a description, a process in the same folder is left running.
							if (hasMoxieName &&
							    process.MainModule.FileVersionInfo.FileDescription.Equals(moxieName))
							{
								try
								{
									// CloseMainWindow only posts a close request and returns; the
									// process may still be running afterwards.
									process.CloseMainWindow();
								}
								catch(Exception ex)
								{
									Trace.WriteLine(ex.Message);
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// Processes that cannot be inspected are skipped.
				}
			}
		}

		/// <summary>
		/// Sees if an existing process is running
		/// </summary>
		/// <returns>Process that is running.  
		/// If no process is running it returns null</returns>
		public static Process ProcessRunning()
		{
			return GetExistingProcess();
		}

		/// <summary>
		/// Focuses the main window of a running process.
		/// </summary>
		/// <param name="process">Process to focus.</param>
		[System.Obsolete("Use Process.Focus")]
		public static void FocusProcess(Process process)
		{
			if (process != null)
				ProcessFunctions.Focus(process);
		}
	}
}
