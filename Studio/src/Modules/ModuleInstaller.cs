/*
 * Installs zipped module packages into per-module folders under the module download path and
 * removes folders of other module versions. InstallModule extracts on a thread-pool thread and
 * raises InstallCompleted back on the dispatcher of the thread that called it. Before extracting,
 * every entry path is checked so that it stays inside the target folder. ProcessNonCurrentModules
 * finds the folders to drop with GetNonCurrentModulesFolders and deletes them recursively in a
 * background task. A shared semaphore lets only one such cleanup run at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using Ionic.Zip;
using Daltemex.Data;

namespace Daltemex.Studio.Modules
{
	using ModuleFolderPair = System.Tuple<string, string>;

	public sealed class ModuleInstaller
	{
		public static readonly string ModuleInstallDirectory;

		/// <summary>
		/// These two are assignable static delegates. Replacing them changes which folders and
		/// names GetNonCurrentModulesFolders sees, for every caller.
		/// </summary>
		public static Func<string, string[]> GetDirectories = Directory.GetDirectories;
		public static Func<string,string> GetFileName = Path.GetFileName;

		/// <summary>
		/// With one slot, this makes overlapping ProcessNonCurrentModules tasks run their deletions
		/// one after another.
		/// </summary>
		private static readonly Semaphore _uninstallSemaphore = new Semaphore(1, 1);

		public event EventHandler<OperationResultEventArgs<bool>> InstallCompleted;

		static ModuleInstaller()
		{
			ModuleInstallDirectory = ModuleManager.ModuleDownloadPath;
		}

		public static string GetInstallFolderPath(BackboneDataItem moduleItem)
		{
			// Only the extension is dropped, so a package item named "Mod.zip" maps to the folder
			// Mod under ModuleInstallDirectory.
			string unpackFolderName = Path.GetFileNameWithoutExtension(moduleItem.Name);
			return Path.Combine(ModuleInstallDirectory, unpackFolderName);
		}

		public static bool IsValidPackage(Uri package)
		{
			// Relative URIs, non-file schemes and missing files all return false.
			return package != null && package.IsAbsoluteUri && package.IsFile && File.Exists(package.LocalPath);
		}

		public void InstallModule(string package, string folderPath, object userState)
		{
			// The dispatcher is captured on the calling thread so that completion can be posted
			// back to that thread later.
			Dispatcher caller = Dispatcher.CurrentDispatcher;

			Func<string, string, bool> installer = InstallModuleIntoFolder;
			// The extraction runs through the delegate's asynchronous BeginInvoke. The callback
			// collects the result with EndInvoke and posts OnInstallCompleted, passing the
			// userState it receives back as AsyncState.
			installer.BeginInvoke(folderPath, package, a =>
			{
				bool result = installer.EndInvoke(a);
				caller.BeginInvoke(new Action<bool, object>(OnInstallCompleted), result, a.AsyncState);
			}, userState);
		}

		private void OnInstallCompleted(bool succeeded, object userState)
		{
			// The handler is copied to a local first, so a concurrent unsubscribe between the
			// check and the call cannot leave it null.
			EventHandler<OperationResultEventArgs<bool>> installCompleted = InstallCompleted;
			if (installCompleted != null)
			{
				installCompleted(this, new OperationResultEventArgs<bool>(succeeded, null, false, userState));
			}
		}

		public static bool NeedsUpdate(string folderPath, string zipFilePath)
		{
			//does path exists
			if (!Directory.Exists(folderPath))
			{
				return true;
			}

			try
			{
				// All files in the folder and its subfolders are listed once and then matched
				// against each zip entry.
				var currentFiles = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
				using (var zipFile = new ZipFile(zipFilePath))
				{
					foreach (var entry in zipFile)
					{
						if (!entry.IsDirectory)
						{
							// Zip entry names use '/', so they are converted to the local
							// separator before comparing them with the listed full paths. The
							// comparison is an exact string match.
							var currentFile = currentFiles.FirstOrDefault(f => f == Path.Combine(folderPath, entry.FileName.Replace('/', Path.DirectorySeparatorChar)));
							if (currentFile == null)
							{
								return true;
							}
							var info = new FileInfo(currentFile);
							// Only size is compared, so a file with the same length but different
							// content still counts as current.
							if (entry.UncompressedSize != info.Length)
							{
								return true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// If reading fails, the error is traced and the method falls through to return
				// false, meaning no update.
				Trace.TraceError("Exception {0}", ex);
			}
			// Reached when every file entry exists with a matching size. Extra local files not in
			// the package do not force an update.
			return false;
		}

		/// <summary>
		/// Returns every "Daltemex."-prefixed folder in the install directory whose name does not
		/// end with the current module's version, so it can include folders of other modules too.
		/// Empty input yields an empty array.
		/// </summary>
		public static string[] GetNonCurrentModulesFolders(string currentModulePath, string moduleInstallDirectory)
		{
			if (string.IsNullOrEmpty(currentModulePath) || string.IsNullOrEmpty(moduleInstallDirectory))
			{
				return new string[0];
			}

			string moduleName;
			Version version;
			string moduleFolderName = GetFileName(currentModulePath);
			ModuleManager.GetModuleInfo(moduleFolderName, out moduleName, out version);
			// Only the version's text is used. The later filter keeps any "Daltemex." folder whose
			// name ends with that text and returns every other one.
			var mostRecentVersion = version.ToString();

			Trace.TraceInformation("Search other versions of module : {0}. Current Version {1}", moduleName, mostRecentVersion);

			var modulesDirectories = from directory in GetDirectories(moduleInstallDirectory)
									 select new ModuleFolderPair(directory, GetFileName(directory));

			var oldVersionModulesRemovePaths = (from directory in modulesDirectories
												where directory.Item2.StartsWith("Daltemex.", System.StringComparison.OrdinalIgnoreCase) &&
												directory.Item2.EndsWith(mostRecentVersion, System.StringComparison.OrdinalIgnoreCase) == false
												select directory.Item1).ToArray();

			return oldVersionModulesRemovePaths;
		}

		public static void ProcessNonCurrentModules(string currentModulePath, string moduleInstallDirectory)
		{
			// The two paths are captured by the lambda, and all the work runs on a Task, so this
			// method returns before any deletion happens.
			Action uninstall = () =>
			{
				try
				{
					_uninstallSemaphore.WaitOne();
					var path = currentModulePath;
					var directory = moduleInstallDirectory;
					var modules = GetNonCurrentModulesFolders(path, directory);
					foreach (string module in modules)
					{
						var success = UninstallModule(module);
						Trace.TraceInformation(success ? "Removed old module : {0}" : "Failed to remove old module : {0}", module);
					}
				}
				catch (Exception ex)
				{
					// OutOfMemoryException is rethrown inside the task. Every other error is only
					// traced, so one bad folder stops the loop without surfacing to the caller.
					if (ex is System.OutOfMemoryException)
					{
						throw;
					}
					Trace.TraceError("Exception {0}", ex);
				}
				finally
				{
					_uninstallSemaphore.Release();
				}
			};

			Task.Factory.StartNew(uninstall);
		}

		private static bool InstallModuleIntoFolder(string folderPath, string path)
		{
			try
			{
				// Create directory if missing.
				if (!Directory.Exists(folderPath))
					Directory.CreateDirectory(folderPath);

				using (var module = new ZipFile(path))
				{
					// A trailing separator is appended so that the prefix test below rejects
					// sibling folders. For example, C:\mods\A2\x does not start with C:\mods\A\.
					string baseFolder = Path.GetFullPath(folderPath);
					if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
					{
						baseFolder += Path.DirectorySeparatorChar;
					}

					foreach (ZipEntry entry in module)
					{
						// Combining and normalising resolves ".." segments. An entry such as
						// "../x.dll" in folder C:\mods\A becomes C:\mods\x.dll, which fails the
						// prefix test.
						string targetPath = Path.GetFullPath(Path.Combine(baseFolder, entry.FileName));
						if (!targetPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
						{
							Trace.TraceError("Module package entry {0} lies outside the install folder.", entry.FileName);
							// A single escaping entry rejects the whole package before anything is
							// extracted.
							return false;
						}
					}

					module.ExtractAll(folderPath, ExtractExistingFileAction.OverwriteSilently);
				}

				return true;
			}
			catch (Exception ex)
			{
				// Critical exceptions, as judged by ExceptionUtils, escape. Other failures become
				// a false result for InstallCompleted.
				if (ExceptionUtils.IsCriticalException(ex))
				{
					throw;
				}
				return false;
			}
		}

		/// <summary>
		/// Deletes depth-first. It keeps deleting the remaining files after a failure but leaves
		/// the folder itself in place if anything inside could not be removed.
		/// </summary>
		private static bool UninstallModule(string folder)
		{
			var failure = false;

			if (!Directory.Exists(folder))
			{
				// A missing folder counts as a failure, so a parent whose subfolder vanished in
				// the meantime is not deleted.
				return false;
			}

			// uninstall any subfolders
			foreach (string subFolder in Directory.GetDirectories(folder))
			{
				if (!UninstallModule(subFolder))
				{
					failure = true;
				}
			}

			// Delete the files in the folder
			foreach (string file in Directory.GetFiles(folder, "*.*"))
			{
				try
				{
					File.Delete(file);
				}
				catch (UnauthorizedAccessException)
				{
					failure = true;
				}
				catch (IOException)
				{
					failure = true;
				}
			}

			if (failure)
			{
				return false;
			}

			// Delete the folder
			try
			{
				// This non-recursive delete only succeeds on an empty folder, which the earlier
				// steps are meant to ensure.
				Directory.Delete(folder);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}
	}
}
