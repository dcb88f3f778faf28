/*
 * Builds per-installation folders under the machine-wide common application data folder, below
 * Daltemex\Moxie, by adding a "Drive X" part, the directory of the running program and the entry
 * assembly's simple name. Each of the three builders derives these pieces a little differently.
 * None of them creates a directory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Daltemex.Common
{
		public static class MoxiePaths
		{
				public static string ProgramDataPath { get { return GetProgramDataPath(); } }
				public static string ApplicationCachePdfPath { get { return GetApplicationCachePdfPath(); } }

				/// <summary>
				/// Example: StartupPath C:\Apps\Moxie with assembly Viewer gives
				/// &lt;data&gt;\Daltemex\Moxie\Drive C\Apps\Moxie\Viewer. With no entry assembly
				/// the result is an empty string.
				/// </summary>
				private static string GetProgramDataPath()
				{
						Assembly assembly = Assembly.GetEntryAssembly();

						if (assembly == null)
								return String.Empty;

						String assemblyName = assembly.GetName().Name;

						StringBuilder builder = new StringBuilder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex\\Moxie"));
						String path = Application.StartupPath;
						var root = Directory.GetDirectoryRoot(path);
						var colonIndex = root.IndexOf(':');
						// If the root has no colon after its first character, as with a UNC share,
						// the drive, directory and assembly parts are all skipped. Only the base
						// folder is returned.
						if (colonIndex > 0)
						{
								builder.AppendFormat("\\Drive {0}", root.Substring(0, colonIndex));
								builder.Append(path.Substring(colonIndex + 1));
								builder.Append(String.Format("\\{0}", assemblyName));
						}
						return builder.ToString();
				}

				private static string GetApplicationCachePdfPath()
				{
						string cachePath = String.Empty;

						// Passing false means the folders are only computed, not created. A null
						// entry assembly makes GetPersonalFolder throw ArgumentNullException.
						cachePath = Path.Combine(GetPersonalFolder(Assembly.GetEntryAssembly(), false), "Cache", "PDF");

						return cachePath;
				}
				private static string GetPersonalFolder(Assembly assembly, bool createFolders)
				{
						if (assembly == null)
								throw new ArgumentNullException("assembly");

						string resultFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
						string drive = "Drive ";
						if (resultFolder.Length > 0)
						{
								// The drive letter is the upper-cased first character of the
								// common data folder path, not of the assembly location.
								char c = resultFolder[0];
								drive += c.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
						}

						string tmpFolder = resultFolder + @"\Daltemex\Moxie";
						if (createFolders && !Directory.Exists(tmpFolder))
								Directory.CreateDirectory(tmpFolder);

						resultFolder = resultFolder + @"\Daltemex\Moxie\" + drive;

						String startupPath = StripFileName(assembly.Location);
						// Drops everything up to and including the first colon, so C:\Apps\
						// becomes \Apps\. With no colon, IndexOf gives -1 and nothing is removed.
						startupPath = startupPath.Remove(0, startupPath.IndexOf(':') + 1);

						resultFolder += startupPath;

						if (!resultFolder.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
								resultFolder += @"\";

						if (createFolders && !Directory.Exists(resultFolder))
								Directory.CreateDirectory(resultFolder);

						string entryAssemblyName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(','));

						resultFolder = resultFolder + entryAssemblyName + @"\";
						if (createFolders && !Directory.Exists(resultFolder))
								Directory.CreateDirectory(resultFolder);

						return resultFolder;
				}

				/// <summary>
				/// Keeps every backslash-separated part except the last, each followed by a
				/// backslash: C:\Apps\Viewer.exe gives C:\Apps\. Input with no backslash gives an
				/// empty string.
				/// </summary>
				private static string StripFileName(string source)
				{
						if (String.IsNullOrEmpty(source)) return String.Empty;
						String result;
						string[] parts = source.Split('\\');
						if (parts == null) return @"C:\";
						if (parts.Length == 0) return @"C:\";
						result = String.Empty;
						for (int i = 0; i < parts.Length - 1; ++i)
						{
								result += parts[i] + @"\";
						}
						return result;
				}

				internal static String GetPathToWebServerFolder(String webServerFolderName)
				{
						System.Reflection.Assembly asm = System.Reflection.Assembly.GetEntryAssembly();
						String baseFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
						string assemblyName = asm.FullName.Substring(0, asm.FullName.IndexOf(','));
						String entryAssemblyPath = asm.Location;
						String drive = "Drive ";
						if (entryAssemblyPath.Length > 0)
						{
								char c = entryAssemblyPath[0];
								drive += c.ToString().ToUpper();
						}
						baseFolderPath = Path.Combine(baseFolderPath, @"Daltemex\Moxie");
						baseFolderPath = Path.Combine(baseFolderPath, drive);
						String directoryName = Path.GetDirectoryName(entryAssemblyPath);
						directoryName = directoryName.Remove(0, directoryName.IndexOf(':') + 1);
						// Plain concatenation is used because directoryName starts with a
						// backslash after the colon cut (C:\Apps becomes \Apps). Path.Combine
						// would treat that rooted part as the whole result and drop the base
						// folder.
						baseFolderPath = String.Format("{0}{1}", baseFolderPath, directoryName);
						// Result is "<data>\Daltemex\Moxie\Drive X\<dir>\<assembly>\<folder>".
						baseFolderPath = Path.Combine(baseFolderPath, assemblyName, webServerFolderName);
						return baseFolderPath;
				}

		}
}
