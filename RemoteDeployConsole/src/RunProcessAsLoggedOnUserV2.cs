/*
 * Finds the Explorer processes, keeps the first one whose session is the active console session,
 * and opens its token. That token is duplicated into a primary token, which CreateProcessAsUser
 * needs. The user's environment block is built from it, and the program is started on the
 * interactive desktop. Every handle and the environment block are released in finally, on success
 * and on every early return.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace RemoteDeployConsole
{
    /// <summary>
    /// Starts a program on the desktop of the user logged on at the console, in the security
    /// context of that user's Explorer.exe, so that a deployment run as a service or under
    /// another account brings the player back in the user's session. Returns false when no
    /// Explorer of the console session is found or a Windows call fails; the caller then starts
    /// the program itself.
    /// </summary>
    public static class RunProcessAsLoggedOnUserV2
    {
        /// <summary>
        /// Access requested on Explorer's token: enough to query it and duplicate it into a token
        /// that can become a process's primary token.
        /// </summary>
        private const uint TOKEN_ASSIGN_PRIMARY = 0x0001;
        private const uint TOKEN_DUPLICATE = 0x0002;
        private const uint TOKEN_QUERY = 0x0008;
        private const uint MAXIMUM_ALLOWED = 0x02000000;
        /// <summary>
        /// These mirror the Windows SECURITY_IMPERSONATION_LEVEL and TOKEN_TYPE values that
        /// DuplicateTokenEx expects.
        /// </summary>
        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;
        /// <summary>
        /// CreateEnvironmentBlock produces a Unicode block, which CreateProcessAsUser reads
        /// correctly only with this flag.
        /// </summary>
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint NORMAL_PRIORITY_CLASS = 0x00000020;

        /// <summary>
        /// The field order and sizes must match the Windows STARTUPINFOW layout exactly. cb tells
        /// Windows which layout it got.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        /// <summary>
        /// Returns 0xFFFFFFFF when no session is attached to the console, so no Explorer matches
        /// and the method returns false.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes,
            int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine,
            IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags,
            IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        public static bool LaunchProcessAsLoggedOnUser(string path, string args)
        {
            // GetProcessesByName takes the name without ".exe".
            Process[] explorers = Process.GetProcessesByName("explorer");
            if (explorers.Length == 0)
            {
                Logger.WriteLine("No logged on user found to start " + path);
                return false;
            }

            uint consoleSession = WTSGetActiveConsoleSessionId();
            Process explorer = null;
            foreach (Process proc in explorers)
            {
                // SessionId is an int and is cast for the comparison. When a session has several
                // Explorers, the first one found wins.
                if ((uint)proc.SessionId == consoleSession)
                {
                    explorer = proc;
                    break;
                }
            }
            if (explorer == null)
            {
                Logger.WriteLine("No logged on user found to start " + path);
                return false;
            }

            IntPtr token = IntPtr.Zero;
            IntPtr userToken = IntPtr.Zero;
            IntPtr environment = IntPtr.Zero;
            try
            {
                // The || short-circuits, so DuplicateTokenEx runs only after OpenProcessToken
                // succeeds, and the logged error code belongs to whichever call failed.
                if (!OpenProcessToken(explorer.Handle, TOKEN_DUPLICATE | TOKEN_QUERY | TOKEN_ASSIGN_PRIMARY, out token) ||
                    !DuplicateTokenEx(token, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out userToken))
                {
                    Logger.WriteLine("Could not take the logged on user's token: error " + Marshal.GetLastWin32Error());
                    return false;
                }

                uint flags = NORMAL_PRIORITY_CLASS;
                // When this fails, environment stays zero, and the new process gets the
                // environment of this console process instead.
                if (CreateEnvironmentBlock(out environment, userToken, false))
                {
                    flags |= CREATE_UNICODE_ENVIRONMENT;
                }

                STARTUPINFO startupInfo = new STARTUPINFO();
                startupInfo.cb = Marshal.SizeOf(typeof(STARTUPINFO));
                // The interactive window station and desktop, so the program's window appears on
                // the user's screen.
                startupInfo.lpDesktop = @"winsta0\default";

                PROCESS_INFORMATION processInfo;
                // Quoting the path keeps spaces intact. For example, C:\Apps\Player.exe with args
                // "/x" gives "C:\Apps\Player.exe" /x. Because applicationName is null, Windows
                // takes the program from this first token.
                string commandLine = string.IsNullOrEmpty(args) ? string.Format("\"{0}\"", path) : string.Format("\"{0}\" {1}", path, args);
                // The program's own folder becomes its working directory.
                if (!CreateProcessAsUser(userToken, null, commandLine, IntPtr.Zero, IntPtr.Zero, false, flags,
                    environment, Path.GetDirectoryName(path), ref startupInfo, out processInfo))
                {
                    Logger.WriteLine("Could not start " + path + " as the logged on user: error " + Marshal.GetLastWin32Error());
                    return false;
                }

                // Closing these only drops this process's references. The started program keeps
                // running.
                CloseHandle(processInfo.hThread);
                CloseHandle(processInfo.hProcess);
                return true;
            }
            finally
            {
                // Resources are released in reverse order of acquisition. Each guard skips
                // anything that was never obtained.
                if (environment != IntPtr.Zero) DestroyEnvironmentBlock(environment);
                if (userToken != IntPtr.Zero) CloseHandle(userToken);
                if (token != IntPtr.Zero) CloseHandle(token);
            }
        }
    }
}
