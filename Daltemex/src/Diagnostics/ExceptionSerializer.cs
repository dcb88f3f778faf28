/*
 * Builds an XML error report for an exception: an Exception root stamped with the UTC time,
 * holding exception details, process details and machine details. Serialize builds each of the
 * three sections in its own try block. A section that fails is written to System.Diagnostics.Trace
 * and left out, so a partial report is still returned. The exception section recurses through
 * inner and loader exceptions, and the other two sections read from ComputerDiagnostics and
 * System.Diagnostics.Process, with each group inside the process section guarded separately.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Daltemex.Diagnostics
{
    public static class ExceptionSerializer
    {
        public static XElement Serialize(Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");

            var element = new XElement("Exception", new XAttribute("DateTime", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff")));

            try
            {
                // The lazy stack-frame and loader sequences are enumerated while their elements
                // are constructed, so exceptions thrown inside them are also caught here.
                element.Add(GetExceptionInformation(exception));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to create error report: " + ex.GetType().Name + ", " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            try
            {
                element.Add(GetApplicationInformation());
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to create error report: " + ex.GetType().Name + ", " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            try
            {
                element.Add(GetEnvironmentInformation());
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to create error report: " + ex.GetType().Name + ", " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            return element;
        }

        /// <summary>
        /// Each inner exception recurses into an InnerException element that wraps another
        /// ExceptionInformation, adding one nesting level per link in the chain.
        /// </summary>
        private static XElement GetExceptionInformation(Exception exception)
        {
            var element = new XElement("ExceptionInformation",
                new XAttribute("ExceptionType", exception.GetType().Name),
                new XAttribute("Message", exception.Message));

            if (!String.IsNullOrWhiteSpace(exception.Source))
            {
                element.Add(new XAttribute("Source", exception.Source));
            }

            var externalException = exception as ExternalException;
            if (externalException != null)
            {
                // The code is written in hexadecimal, so a negative value shows its
                // two's-complement bits; -1 becomes "FFFFFFFF".
                element.Add(new XAttribute("ErrorCode", externalException.ErrorCode.ToString("X")));
            }

            if (exception.InnerException != null)
            {
                element.Add(new XElement("InnerException", GetExceptionInformation(exception.InnerException)));
            }

            element.Add(GetLoaderExceptions(exception));

            // Stack frames are left out for an exception that has no stack trace, such as one that
            // was created but never thrown.
            if (!String.IsNullOrWhiteSpace(exception.StackTrace))
            {
                element.Add(new XElement("StackFrames", GetStackFrames(exception)));
            }

            return element;
        }

        private static IEnumerable<XElement> GetStackFrames(Exception exception)
        {
            // Removes each "at " and splits on newlines; Trim then strips leading spaces and any
            // trailing carriage return. For example "   at A.B()\r\n   at C.D()" gives the frames
            // "A.B()" and "C.D()".
            var lines = exception.StackTrace.Replace("at ", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return lines.Select(s => new XElement("StackFrame", s.Trim()));
        }

        /// <summary>
        /// Yields at most two elements: the loader exceptions of a ReflectionTypeLoadException
        /// whose array is non-empty, and the fusion log of a FileNotFoundException.
        /// </summary>
        private static IEnumerable<XElement> GetLoaderExceptions(Exception exception)
        {
            var reflectionTypeLoaderException = exception as System.Reflection.ReflectionTypeLoadException;
            if ((reflectionTypeLoaderException != null) && (reflectionTypeLoaderException.LoaderExceptions.Length > 0))
            {
                // Loader entries can be null in a ReflectionTypeLoadException's array;
                // those entries are skipped.
                yield return new XElement("LoaderExceptions", reflectionTypeLoaderException.LoaderExceptions.Where(e => e != null).Select(e => new XElement("LoaderException", GetExceptionInformation(e))));
            }
            var fileNotFoundException = exception as System.IO.FileNotFoundException;
            if (fileNotFoundException != null)
            {
                // FusionLog can be null, which produces an empty FusionLog element.
                yield return new XElement("FusionLog", fileNotFoundException.FusionLog);
            }
        }

        private static XElement GetApplicationInformation()
        {
            using (var process = Process.GetCurrentProcess())
            {
                var element = new XElement("ApplicationInformation");
                ProcessInformation processInformation;
                // When ComputerDiagnostics has no data for the current process, an empty
                // ApplicationInformation element is returned.
                if (ComputerDiagnostics.TryGetProcessInformation(process.Id, out processInformation))
                {
                    try
                    {
                        // All attribute values are evaluated before Add runs, so one failing
                        // value, such as a null entry assembly, drops this whole group of
                        // attributes; the modules and threads are still attempted.
                        element.Add(
                            new XAttribute("ProcessID", process.Id),
                            new XAttribute("Executable", process.ProcessName),
                            new XAttribute("ExecutableVersion", Assembly.GetEntryAssembly().GetName().Version),
                            new XAttribute("ExecutableStartTime", process.StartTime.ToLongTimeString()),
                            new XAttribute("ProgramUpTime", DateTime.Now.Subtract(process.StartTime).ToString()),
                            new XAttribute("HandleCount", processInformation.HandleCount),
                            new XAttribute("Memory", processInformation.PhysicalMemory),
                            new XAttribute("PeakMemory", processInformation.PhysicalMemoryPeak),
                            new XAttribute("VirtualMemory", processInformation.VirtualMemory),
                            new XAttribute("PeakVirtualMemory", processInformation.VirtualMemoryPeak));
                    }
                    catch (Exception ex)
                    {
                        TraceError(ex);
                    }

                    try
                    {
                        element.Add(GetApplicationModules(processInformation));
                    }
                    catch (Exception ex)
                    {
                        TraceError(ex);
                    }

                    try
                    {
                        element.Add(GetApplicationThreads(process));
                    }
                    catch (Exception ex)
                    {
                        TraceError(ex);
                    }
                }
                return element;
            }
        }

        private static void TraceError(Exception ex)
        {
            Trace.WriteLine("Failed to create error report: " + ex.GetType().Name + ", " + ex.Message);
            Trace.WriteLine(ex.StackTrace);
        }

        private static XElement GetApplicationModules(ProcessInformation process)
        {
            return new XElement("Modules",
                process.Modules.Select(m =>
                    new XElement("Module",
                        new XAttribute("Name", Path.GetFileName(m.Filename)),
                        new XAttribute("Version", m.Version),
                        new XAttribute("Filename", m.Filename))));
        }

        private static XElement GetApplicationThreads(Process process)
        {
            return new XElement("Threads",
                process.Threads.OfType<ProcessThread>().Select(t => new XElement("Thread",
                    new XAttribute("ID", t.Id),
                    new XAttribute("StartAddress", t.StartAddress.ToString("x16")),
                    new XAttribute("ThreadState", t.ThreadState),
                    new XAttribute("WaitReason", (t.ThreadState == ThreadState.Wait) ? t.WaitReason.ToString() : ""))));
        }

        /// <summary>
        /// XORs the hash of the machine name with the hash of the domain, or of the workgroup when
        /// the domain is empty, so the report carries a number instead of those names. It returns 0
        /// when computer information cannot be read.
        /// </summary>
        private static int GetComputerIdentifier()
        {
            ComputerInformation info;
            if (ComputerDiagnostics.TryGetComputerInformation(out info))
            {
                return Environment.MachineName.GetHashCode() ^
                    (String.IsNullOrEmpty(info.Domain) ? info.Workgroup.GetHashCode() : info.Domain.GetHashCode());
            }
            return 0;
        }

        private static XElement GetEnvironmentInformation()
        {
            var computerIdentifier = GetComputerIdentifier();
            var environmentInformation = new XElement("EnvironmentInformation",
                new XAttribute("ComputerIdentifier", computerIdentifier),
                new XAttribute("CLRVersion", Environment.Version.ToString()));

            OperatingSystemInformation osInfo;
            // The OS attributes are added only when the lookup succeeds; the Displays and
            // Processors children are always added, possibly empty.
            if (ComputerDiagnostics.TryGetOSInformation(out osInfo))
            {
                environmentInformation.Add(
                    new XAttribute("OperatingSystemName", osInfo.Name),
                    new XAttribute("OperatingSystemBuild", osInfo.BuildNumber),
                    new XAttribute("FreePhysicalMemory", osInfo.FreePhysicalMem),
                    new XAttribute("TotalPhysicalMemory", osInfo.TotalPhysicalMem),
                    new XAttribute("FreeVirtualMemory", osInfo.FreeVirtualMem),
                    new XAttribute("TotalVirtualMemory", osInfo.TotalVirtualMem),
                    new XAttribute("SystemUpTime", osInfo.SystemUpTime));
            }

            environmentInformation.Add(GetDisplayAdapters());

            environmentInformation.Add(GetProcessors());
            return environmentInformation;
        }

        private static XElement GetDisplayAdapters()
        {
            var displaysElement = new XElement("Displays");
            IList<VideoControllerInformation> displayInfos;
            if (ComputerDiagnostics.TryGetVideoControllerInformation(out displayInfos))
            {
                displaysElement.Add(
                    displayInfos.Select(vc => new XElement("Display",
                        new XAttribute("Name", vc.Name),
                        new XAttribute("Availability", vc.Availability),
                        new XAttribute("DisplayMode", vc.HorizontalResolution + " x " + vc.VerticalResolution + ", " + vc.BitsPerPixel + "bit"))));
            }
            return displaysElement;
        }

        private static XElement GetProcessors()
        {
            IList<ProcessorInformation> processorInfos;
            if (ComputerDiagnostics.TryGetProcessorInformation(out processorInfos))
            {
                return new XElement("Processors",
                    processorInfos.Select(p => new XElement("Processor",
                            new XAttribute("Name", p.Name),
                            new XAttribute("Cores", p.Cores))));
            }
            // An empty Processors element keeps the report the same shape when processor data is
            // unavailable.
            return new XElement("Processors");
        }
    }
}
