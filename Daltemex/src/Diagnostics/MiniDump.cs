/*
 * Writes process memory dumps through dbghelp.dll's MiniDumpWriteDump, as extension methods on
 * Process. One overload picks an unused numbered file name in the temp folder and calls the other,
 * which writes the dump into a given file and throws on failure.
 */
namespace Daltemex.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class MiniDump
    {
        [DllImport("dbghelp.dll",
        EntryPoint = "MiniDumpWriteDump",
        SetLastError = true)]
        static extern bool MiniDumpWriteDump(
            IntPtr hProcess,
            Int32 ProcessId,
            IntPtr hFile,
            MiniDumpType DumpType,
            IntPtr ExceptionParam,
            IntPtr UserStreamParam,
            IntPtr CallackParam);

        /// <summary>
        /// Numbers follow the process name: with "svc.dmp" and "svc (2).dmp" in the temp folder,
        /// the numbers are 0 and 2, so the new file is "svc (3).dmp"; with no matching files, it is
        /// "svc.dmp". The chosen path is returned.
        /// </summary>
        public static string CreateDump(this Process process, MiniDumpType dumpType = MiniDumpType.MiniDumpNormal)
        {
            var tempPath = Path.GetTempPath();

            var nameLength = process.ProcessName.Length;

            // The cast to int? makes FirstOrDefault return null when nothing matches, which
            // separates "no file" from a file numbered 0.
            var lastNumber = Directory.GetFiles(tempPath, process.ProcessName + "*.dmp")
                .Select(f => (int?)GetFileNumber(Path.GetFileName(f), nameLength))
                .OrderByDescending(i => i).FirstOrDefault();

            string filename;

            if (lastNumber.HasValue)
            {
                filename = tempPath + process.ProcessName + " (" + (lastNumber.Value + 1) + ").dmp";
            }
            else
            {
                filename = tempPath + process.ProcessName + ".dmp";
            }

            CreateDump(process, filename, dumpType);

            return filename;
        }

        public static void CreateDump(this Process process, string file, MiniDumpType dumpType = MiniDumpType.MiniDumpNormal)
        {
            if (process == null) throw new ArgumentNullException("process");

            // The stream's raw handle goes to the native call, so the using block must stay open
            // until MiniDumpWriteDump returns.
            using (var fs = new FileStream(file, FileMode.OpenOrCreate))
            {
                var isDumped =
                    MiniDumpWriteDump(process.Handle,
                                      process.Id,
                                      fs.SafeFileHandle.DangerousGetHandle(),
                                      dumpType,
                                      IntPtr.Zero,
                                      IntPtr.Zero,
                                      IntPtr.Zero);

                if (!isDumped)
                {
                    // Because the import sets SetLastError, the Win32 error code is available and
                    // becomes the exception's error code.
                    throw new COMException("Failed to create mini dump.", Marshal.GetLastWin32Error());
                }
            }
        }

        /// <summary>
        /// Scans the file name from the given index for the first run of digits; with no digits it
        /// returns 0.
        /// </summary>
        private static int GetFileNumber(string filepath, int startIndex)
        {
            var sb = new StringBuilder();
            for (var i = startIndex; i < filepath.Length; i++)
            {
                var c = filepath[i];
                if (Char.IsNumber(c))
                    sb.Append(c);
                else if (sb.Length > 0)
                    break;
            }

            int value;
            // An empty digit run, or one too long for an int, fails to parse and leaves 0.
            Int32.TryParse(sb.ToString(), out value);
            return value;
        }
    }
}
