using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Class for containing process data
    /// </summary>
    public class ProcessInformation
    {
        /// <summary>
        /// Memory values are copied from the raw WMI properties with no unit conversion.
        /// </summary>
        public int                 ProcessId;
        public string              ExecutablePath;
        public string              Name;
        public uint                HandleCount;
        public ulong               PhysicalMemory;
        public ulong               PhysicalMemoryPeak;
        public uint                VirtualMemory;
        public uint                VirtualMemoryPeak;
        public ModuleInformation[] Modules;
    }

    /// <summary>
    /// Stores information on a dynamic link library
    /// </summary>
    public class ModuleInformation {
        public string Filename;
        public string Version;
    }

    /// <summary>
    /// Class for containing computer data
    /// </summary>
    public class ComputerInformation {
        /// <summary>
        /// Null means WMI returned no value.
        /// </summary>
        public bool?     PartOfDomain;
        public string    Domain;
        public string    Workgroup;
    }

    /// <summary>
    /// Class for containing operating system information
    /// </summary>
    public class OperatingSystemInformation {
        public string   Name;
        public uint     BuildNumber;
        public ulong    FreePhysicalMem;
        public ulong    TotalPhysicalMem;
        public ulong    FreeVirtualMem;
        public ulong    TotalVirtualMem;
        public TimeSpan SystemUpTime;
    }

    /// <summary>
    /// Class for containing disk information
    /// </summary>
    public class LogicalDiskInformation {
        public string    Name;
        public string    Description;
        public string    VolumeName;
        public string    ProviderName;
        public DriveType DriveType;
        /// <summary>
        /// Null when WMI reports no value, as for an empty removable drive.
        /// </summary>
        public ulong?    FreeSpace;
        public ulong?    Size;
    }

    /// <summary>
    /// Class that performs diagnostic tasks on the local computer (Available only for physical disks, not remote disks)
    /// </summary>
    public static class ComputerDiagnostics {
        /// <summary>
        /// The flags for a process access control
        /// </summary>
        [FlagsAttribute]
        private enum ProcessAccessFlags : uint
        {
            /// <summary>
            /// These values are the Win32 process access rights passed to OpenProcess.
            /// </summary>
            All = 0x001F0FFF,
            Terminate = 0x00000001,
            CreateThread = 0x00000002,
            VMOperation = 0x00000008,
            VMRead = 0x00000010,
            VMWrite = 0x00000020,
            DupHandle = 0x00000040,
            SetInformation = 0x00000200,
            QueryInformation = 0x00000400,
            Synchronize = 0x00100000
        }

        #region Permissions Methods
        /// <summary>
        /// Return an array of modules belonging to the process specified
        /// </summary>
        /// <param name="hProcess">Handle to the process</param>
        /// <param name="lphModule">Array that recieves the list of module handles</param>
        /// <param name="cb">The size of the lphModules array, in bytes</param>
        /// <param name="lpcbNeeded">The number of bytes required to store all module handles</param>
        /// <returns></returns>
        [DllImport("psapi.dll", SetLastError = true)]
        static extern bool EnumProcessModules(IntPtr hProcess,
            [Out][In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt)]
            IntPtr[] lphModule,
            uint cb,
            [MarshalAs(UnmanagedType.U4)]
            out uint lpcbNeeded);

        /// <summary>
        /// Opens an existing local process object
        /// </summary>
        /// <param name="dwDesiredAccess">The access type to the process object</param>
        /// <param name="bInheritHandle">If TRUE, processes created by this process inherit the handle</param>
        /// <param name="dwProcessId">The identifier of the process to be opened</param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        static extern IntPtr OpenProcess(ProcessAccessFlags dwDesiredAccess,
            [MarshalAs(UnmanagedType.Bool)]
            Boolean bInheritHandle,
            int dwProcessId);

        /// <summary>
        /// Closes an open object handle
        /// </summary>
        /// <param name="handle">A valid handle to an open object</param>
        /// <returns>True if successful, false otherwise</returns>
        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);
        #endregion

        /// <summary>
        /// Gets the process' file name
        /// </summary>
        /// <param name="hProcess">Handle to the process</param>
        /// <param name="hModule">Handle to the module. If this parameter is null, this function returns the full path to the executable file of the process</param>
        /// <param name="lpBaseName">Buffer pointer to receive the file name. The file name is truncated if the buffer is too small</param>
        /// <param name="nSize">The size of the buffer</param>
        /// <returns>The length of the string copied to the buffer, or 0 on failure</returns>
        [DllImport("psapi.dll")]
        static extern UInt32 GetModuleFileNameEx(IntPtr hProcess, IntPtr hModule,
            [Out]
            StringBuilder lpBaseName,
            [In]
            [MarshalAs(UnmanagedType.U4)]
            int nSize);

        /// <summary>
        /// Gets diagnostic information about running processes using WMI for the specified process id
        /// </summary>
        /// <param name="processId">The ID of the process to get information on</param>
        /// <param name="processInformation">The output process information object</param>
        /// <returns>TRUE if the request succeeds, false otherwise</returns>
        public static bool TryGetProcessInformation(int processId,
                                                    out ProcessInformation processInformation) {
            // Any exception, including WMI failure or a cast failure on a null property, yields
            // false and a null result.
            try {
                using (var searcher = new ManagementObjectSearcher(new SelectQuery("Win32_Process",
                                                                                   "ProcessId=" + processId))) {
                    using (ManagementObjectCollection collection = searcher.Get()) {
                        // If no process matches the ID, the loop body never runs and the method
                        // returns false, not an empty object.
                        processInformation = new ProcessInformation();
                        foreach (ManagementObject process in collection) {
                            using (process) {
                                processInformation.ProcessId          = processId;
                                processInformation.Name               = process[ "Name" ] as string;
                                processInformation.ExecutablePath     = process[ "ExecutablePath" ] as string;
                                // Direct unboxing casts throw if WMI returns null or a different
                                // type for a property, which ends the whole call as a failure.
                                processInformation.HandleCount        =  (uint)process[ "HandleCount" ];
                                processInformation.PhysicalMemory     = (ulong)process[ "WorkingSetSize" ];
                                // Unboxed as uint, then widened into the ulong field.
                                processInformation.PhysicalMemoryPeak = (uint)process[ "PeakWorkingSetSize" ];
                                processInformation.VirtualMemory      = (uint)process[ "PageFileUsage" ];
                                processInformation.VirtualMemoryPeak  = (uint)process[ "PeakPageFileUsage" ];
                                // Module collection opens the process natively and may return an
                                // empty array when access is denied.
                                processInformation.Modules            = GetProcessModules(processId);

                                return true;
                            }
                        }
                    }
                }
            }
            catch { }

            processInformation = null;
            return false;
        }

        /// <summary>
        /// Gets diagnostic information about all running processes using WMI
        /// </summary>
        /// <param name="processInformationCollection">The output collection of process information objects</param>
        /// <returns>TRUE if the request succeeds, false otherwise</returns>
        public static bool TryGetAllProcessInformation(out IList<ProcessInformation> processInformationCollection) {
            try {
                using (var searcher = new ManagementObjectSearcher(new SelectQuery("Win32_Process"))) {
                    using (ManagementObjectCollection collection = searcher.Get()) {
                        // Count is taken before the loop and sizes the array, which has one slot
                        // per process.
                        var tempProcessInformationCollection = new ProcessInformation[collection.Count];
                        var index = 0;

                        // The body runs concurrently, so each slot is claimed with
                        // Interlocked.Increment; output order therefore does not follow WMI order.
                        Parallel.ForEach(collection.OfType<ManagementObject>(),
                                         process =>
                        {
                            using (process) {
                                var processInformation = new ProcessInformation();
                                // WMI ProcessId is a uint; it must be unboxed as UInt32 before
                                // converting to int.
                                processInformation.ProcessId = (Int32)(UInt32)process[ "ProcessId" ];
                                processInformation.Name = process[ "Name" ] as string;
                                processInformation.ExecutablePath = process[ "ExecutablePath" ] as string;
                                processInformation.HandleCount = (uint)process[ "HandleCount" ];
                                processInformation.PhysicalMemory = (ulong)process[ "WorkingSetSize" ];
                                processInformation.PhysicalMemoryPeak = (uint)process[ "PeakWorkingSetSize" ];
                                processInformation.VirtualMemory = (uint)process[ "PageFileUsage" ];
                                processInformation.VirtualMemoryPeak = (uint)process[ "PeakPageFileUsage" ];
                                // Runs on thread pool threads, one native process handle per body,
                                // each closed in GetProcessModules.
                                processInformation.Modules = GetProcessModules(processInformation.ProcessId);

                                tempProcessInformationCollection[ Interlocked.Increment(ref index) - 1 ] = processInformation;
                            }
                        });

                        // An exception in any body surfaces as AggregateException, caught below,
                        // and the whole result becomes null.
                        processInformationCollection = tempProcessInformationCollection;

                        return true;
                    }
                }
            }
            catch { }

            processInformationCollection = null;
            return false;
        }

        /// <summary>
        /// Returns an empty array when the process cannot be opened or its modules cannot be
        /// listed; only security or critical exceptions propagate.
        /// </summary>
        private static ModuleInformation[] GetProcessModules(int processId) {
            IntPtr hProcess = IntPtr.Zero;

            try {
                // Module listing needs both VM read and query access; protected or system
                // processes can refuse, returning a zero handle.
                hProcess = OpenProcess(ProcessAccessFlags.VMRead | ProcessAccessFlags.QueryInformation,
                                                    false,
                                                    processId);

                if (hProcess != IntPtr.Zero) {
                    // Initialize array to hold module handles
                    var moduleHandles = new IntPtr[ 512 ];

                    uint bytesNeeded;
                    // The buffer is given in bytes: 512 handles times the pointer size, for
                    // example 4096 bytes in a 64-bit process.
                    if (EnumProcessModules(hProcess, moduleHandles, (uint)(moduleHandles.Length * IntPtr.Size),
                                                out bytesNeeded)) {

                        // Perform integer division to get number of module handles
                        bytesNeeded /= (uint)IntPtr.Size;

                        // Only the handles that fit in the buffer were retrieved
                        bytesNeeded = Math.Min(bytesNeeded, (uint)moduleHandles.Length);

                        // Create an entry for each module
                        var processModules = new ModuleInformation[bytesNeeded];
                        // Slots whose file name lookup fails stay null, so callers must allow null
                        // entries.
                        for (var i = 0; i < bytesNeeded; i++) {
                            // Get path to the module using its handle
                            var pathToModule = new StringBuilder(512);
                            // 512 characters; longer paths are truncated.
                            if (GetModuleFileNameEx(hProcess, moduleHandles[ i ], pathToModule, 512) != 0) {
                                // Populate struct with filepath and version using the file version info
                                var module = new ModuleInformation();
                                module.Filename = pathToModule.ToString();
                                // FileVersion is null when the file has no version resource.
                                module.Version  = FileVersionInfo.GetVersionInfo(module.Filename).FileVersion;

                                processModules[ i ] = module;
                            }
                        }

                        return processModules;
                    }
                }
            }
            catch (Exception ex) {
                // Other failures, such as a missing file for GetVersionInfo, fall through to an
                // empty result.
                if (ex.IsSecurityOrCriticalException()) {
                    throw;
                }
            }
            finally {
                // The finally block releases the handle on every path, including the early return
                // of processModules.
                if (hProcess != IntPtr.Zero) {
                    CloseHandle(hProcess);
                }
            }

            return new ModuleInformation[0];
        }

        /// <summary>
        /// Returns information about the logical disks of the computer.
        /// <para>See the Win32_LogicalDisk class on MSDN: http://msdn.microsoft.com/en-us/library/aa394173%28v=VS.85%29.aspx</para>
        /// </summary>
        /// <returns>A list of LogicalDiskInformation objects for each disk, or null if the request fails.</returns>
        public static IList<LogicalDiskInformation> GetAllDiskInformation() {
            // Null signals failure; an empty list means no disks were found.
            IList<LogicalDiskInformation> diskInfoCollection;
            if (TryGetAllDiskInformation(out diskInfoCollection)) {
                return diskInfoCollection;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Returns information about the logical disks of the computer.
        /// <para>See the Win32_LogicalDisk class on MSDN: http://msdn.microsoft.com/en-us/library/aa394173%28v=VS.85%29.aspx</para>
        /// </summary>
        /// <param name="diskInfoCollection"></param>
        /// <returns>True if the request succeeds, false otherwise</returns>
        public static bool TryGetAllDiskInformation(out IList<LogicalDiskInformation> diskInfoCollection) {
            try {
                using (var searcher = new ManagementObjectSearcher(new SelectQuery("Win32_LogicalDisk"))) {
                    using (ManagementObjectCollection disks = searcher.Get()) {
                        // Sized to the WMI count; a disk whose conversion fails leaves a trailing
                        // null slot, since index is not advanced.
                        LogicalDiskInformation[] dataDisks = new LogicalDiskInformation[disks.Count];
                        int index = 0;

                        foreach (ManagementBaseObject logicalDisk in disks) {
                            using (logicalDisk) {
                                try {
                                    var diskData = new LogicalDiskInformation();
                                    diskData.Name = logicalDisk[ "Name" ] as string;
                                    diskData.Description = logicalDisk[ "Description" ] as string;
                                    diskData.VolumeName = logicalDisk[ "VolumeName" ] as string;
                                    diskData.ProviderName = logicalDisk[ "ProviderName" ] as string;
                                    // The WMI value is unboxed as uint, then converted to the DriveType
                                    // enum; a failure skips the disk with a trace line.
                                    diskData.DriveType = (DriveType)(uint)logicalDisk[ "DriveType" ];
                                    // Unboxing to ulong? accepts a null value, as for a drive with
                                    // no media.
                                    diskData.FreeSpace = (ulong?)logicalDisk[ "FreeSpace" ];
                                    diskData.Size = (ulong?)logicalDisk[ "Size" ];

                                    dataDisks[ index++ ] = diskData;
                                }
                                catch(Exception e) {
                                    Trace.WriteLine("Unable to get disk information: " + e.GetType().ToString());
                                }
                            }
                        }

                        diskInfoCollection = dataDisks;
                        return true;
                    }
                }
            }
            catch { }

            diskInfoCollection = null;
            return false;
        }

        /// <summary>
        /// Gets information about the computer's domain and workgroup.
        /// </summary>
        /// <param name="computerInfo"></param>
        /// <returns>True if the request succeeds, false otherwise</returns>
        public static bool TryGetComputerInformation(out ComputerInformation computerInfo) {
            // Any failure returns false with a null result.
            try {
                using (var managementClass = new ManagementClass("Win32_ComputerSystem")) {
                    using (ManagementObjectCollection computers = managementClass.GetInstances()) {
                        computerInfo = new ComputerInformation();
                        // On a machine with several instances, the last one wins.
                        foreach (ManagementObject computer in computers) {
                            using (computer) {
                                computerInfo.PartOfDomain = (bool?)computer[ "PartOfDomain" ];
                                computerInfo.Domain = computer[ "Domain" ] as string;
                                // Workgroup is read from the same Domain property as Domain, so
                                // both fields hold the same value.
                                computerInfo.Workgroup = computer[ "Domain" ] as string;
                            }
                        }

                        return true;
                    }
                }
            }
            catch { }

            computerInfo = null;
            return false;
        }

        /// <summary>
        /// Gets information about the operating system.
        /// </summary>
        /// <param name="operatingSystemInformation"></param>
        /// <returns>True if the request succeeds, false otherwise</returns>
        public static bool TryGetOSInformation(out OperatingSystemInformation operatingSystemInformation) {
            try {
                using (var managementClass = new ManagementClass("Win32_OperatingSystem")) {
                    using (ManagementObjectCollection os = managementClass.GetInstances()) {
                        operatingSystemInformation = new OperatingSystemInformation();
                        // Only one OS instance is expected; if several are returned, the last
                        // one's values are kept.
                        foreach (ManagementObject managementObject in os) {
                            using (managementObject) {
                                // Name OS version
                                operatingSystemInformation.Name = managementObject[ "Caption" ] as string;

                                // Build number OS version
                                operatingSystemInformation.BuildNumber = Convert.ToUInt32(managementObject[ "BuildNumber" ]);

                                // Free physical memory
                                operatingSystemInformation.FreePhysicalMem = (UInt64)managementObject[ "FreePhysicalMemory" ];

                                // Total physical memory
                                operatingSystemInformation.TotalPhysicalMem = (UInt64)managementObject[ "TotalVisibleMemorySize" ];

                                // Free virtual memory
                                operatingSystemInformation.FreeVirtualMem = (UInt64)managementObject[ "FreeVirtualMemory" ];

                                // Total virtual memory
                                operatingSystemInformation.TotalVirtualMem = (UInt64)managementObject[ "TotalVirtualMemorySize" ];

                                // System up time
                                operatingSystemInformation.SystemUpTime = DateTime.Now.Subtract(ToDateTime(managementObject[ "LastBootUpTime" ] as string));
                            }
                        }

                        return true;
                    }
                }
            }
            catch { }

            operatingSystemInformation = null;
            return false;
        }

        /// <summary>
        /// Gets information about the video controllers.
        /// </summary>
        /// <param name="videoControllerInformationCollection"></param>
        /// <returns>True if the request succeeds, false otherwise</returns>
        public static bool TryGetVideoControllerInformation(out IList<VideoControllerInformation> videoControllerInformationCollection) {
            try {
                using (var managementClass = new ManagementClass("Win32_VideoController")) {
                    using (ManagementObjectCollection videoControllers = managementClass.GetInstances()) {
                        // One slot per controller, filled in WMI order.
                        VideoControllerInformation[] controllers = new VideoControllerInformation[videoControllers.Count];
                        int index = 0;

                        foreach (ManagementObject videoController in videoControllers) {
                            using (videoController) {
                                VideoControllerInformation controller = new VideoControllerInformation();
                                controller.Name = videoController[ "Caption" ] as string;
                                // A null Availability makes the cast throw, failing the whole
                                // call.
                                controller.Availability = (Availability)videoController[ "Availability" ];

                                // Resolution and capabilities are read only for controllers
                                // running at full power; others leave them at their default
                                // values.
                                if (controller.Availability == Availability.RunningFullPower) {
                                    controller.HorizontalResolution = (UInt32)videoController[ "CurrentHorizontalResolution" ];
                                    controller.VerticalResolution = (UInt32)videoController[ "CurrentVerticalResolution" ];
                                    controller.BitsPerPixel = (UInt32)videoController[ "CurrentBitsPerPixel" ];
                                    controller.AcceleratorCapabilities = (AcceleratorCapabilities[])videoController[ "AcceleratorCapabilities" ];
                                }

                                controllers[ index ] = controller;
                                index++;
                            }
                        }

                        videoControllerInformationCollection = controllers;
                        return true;
                    }
                }
            }
            catch { }

            videoControllerInformationCollection = null;
            return false;
        }

        /// <summary>
        /// Gets information about the processors.
        /// </summary>
        /// <param name="processors"></param>
        /// <returns>True if the request succeeds, false otherwise</returns>
        public static bool TryGetProcessorInformation(out IList<ProcessorInformation> processors) {

            // Any failure returns false and a null list.
            try {
                using (var managementClass = new ManagementClass("Win32_Processor")) {
                    using (ManagementObjectCollection processorCollection = managementClass.GetInstances()) {
                        ProcessorInformation[] temp = new ProcessorInformation[processorCollection.Count];
                        int index = 0;

                        foreach (ManagementObject processor in processorCollection) {
                            using (processor) {
                                ProcessorInformation processorInformation = new ProcessorInformation();
                                processorInformation.Name = processor[ "Name" ] as string;

                                object numberOfCores;
                                // Missing NumberOfCores leaves Cores at its default instead of
                                // failing the call.
                                if (TryGetProperty(processor, "NumberOfCores", out numberOfCores)) {
                                    processorInformation.Cores = (uint)numberOfCores;
                                }

                                temp[ index ] = processorInformation;
                                index++;
                            }
                        }

                        processors = temp;
                        return true;
                    }
                }
            }
            catch { }

            processors = null;
            return false;
        }

        /// <summary>
        /// Takes a ManagementObject object and its specified property and returns the value of the property.
        /// </summary>
        /// <param name="mo">Management object.</param>
        /// <param name="propertyName">Property name to look for.</param>
        /// <param name="property">Found property.</param>
        /// <returns>True if the request succeeds, false otherwise.</returns>
        static bool TryGetProperty(ManagementObject mo, string propertyName, out object property) {
            try {
                // Only ManagementException is caught; other exceptions reach the caller.
                property = mo[ propertyName ];
                return true;
            }
            catch (ManagementException) {
                property = null;
            }

            return false;
        }

        /// <summary>
        /// Converts a WMI date-time formatted string to a DateTime object.
        /// </summary>
        /// <param name="dmtfDate">WMI date-time formatted string to convert.</param>
        /// <returns>DateTime object.</returns>
        private static DateTime ToDateTime(string dmtfDate) {
            // Wildcard fields fall back to these defaults: current year, January 1, midnight.
            int year = DateTime.Now.Year;
            int month = 1;
            int day = 1;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int millisec = 0;

            string dmtf = dmtfDate;
            string tempString = string.Empty;

            // Null and empty input both give MinValue.
            if (string.Empty == dmtf || dmtf == null) {
                return System.DateTime.MinValue;
            }

            // Check to insure dmtf parameter is the proper size 
            if (dmtf.Length != 25) {
                return System.DateTime.MinValue;
            }

            tempString = dmtf.Substring(0, 4);
            if ("****" != tempString) {
                year = int.Parse(tempString);
            }

            tempString = dmtf.Substring(4, 2);
            if ("**" != tempString) {
                month = int.Parse(tempString);
            }

            tempString = dmtf.Substring(6, 2);
            if ("**" != tempString) {
                day = int.Parse(tempString);
            }

            tempString = dmtf.Substring(8, 2);
            if ("**" != tempString) {
                hour = int.Parse(tempString);
            }

            tempString = dmtf.Substring(10, 2);
            if ("**" != tempString) {
                minute = int.Parse(tempString);
            }

            tempString = dmtf.Substring(12, 2);
            if ("**" != tempString) {
                second = int.Parse(tempString);
            }

            // The 3 digits after the dot at index 14 are taken as milliseconds; the remaining
            // microsecond digits and the UTC offset are ignored.
            tempString = dmtf.Substring(15, 3);
            if ("***" != tempString) {
                millisec = int.Parse(tempString);
            }

            // Values out of range, such as month 13, make the constructor throw
            // ArgumentOutOfRangeException; non-digit characters make int.Parse throw.
            return new DateTime(year, month, day, hour, minute, second, millisec);
        }
    }
}
