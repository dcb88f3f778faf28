/*
 * Reads one content log from an XML file on disk. Failures come back as a false return with a list
 * of errors, and only bad arguments and out-of-memory are thrown. The file must exist, and its
 * name must yield a GUID through the status reader, before any XML is loaded. The loaded document
 * then goes to a serializer service built with a single content log serializer. Load time,
 * deserialization time and total read time are each added, in ticks, to log server performance
 * counters.
 */
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Serialization;
using Daltemex.Moxie.ContentLogging.Status;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.Serialization;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// The serializer service and the file status reader are both created by the parameterless
    /// constructor, which is the class's only constructor.
    /// </summary>
    public class ContentLogFileReader : IContentLogFileReader
    {
        private ISerializerService _SerializerService;
        private readonly IContentLogFileStatusReader _FileStatusReader;

        public ContentLogFileReader()
        {
            this._SerializerService = new SerializerService(
                new ISerializer[] { new ContentLogSerializer() }
                );
            this._FileStatusReader = new ContentLogFileStatusReader();
        }

        #region IContentLogReader

        /// <summary>
        /// Try reading a content log file from disk.
        /// </summary>
        /// <param name="file">The log file to read from disk.</param>
        /// <param name="contentLog">The content log object.</param>
        /// <param name="errors">The errors encountered during the read operation. <c>Null</c>, if there were no errors.</param>
        /// <returns><c>True</c> if the content log was read without error; <c>false</c>, otherwise.</returns>
        public bool TryReadContentLogFile(string file, out IContentLog contentLog, out string[] errors)
        {
            // A null path throws ArgumentNullException, while an empty or whitespace path throws
            // ArgumentException. Both checks run before the stopwatch starts, so argument errors
            // add nothing to the total time counter.
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }
            if (String.IsNullOrWhiteSpace(file))
            {
                throw new ArgumentException("Empty or whitespace.", "file");
            }

            // This stopwatch is stopped in the finally block, so every outcome adds its elapsed
            // ticks to the total reader counter. That includes early false returns and a rethrown
            // out-of-memory exception.
            var sw = new Stopwatch();
            sw.Start();

            // reading the xml
            try
            {

                FileInfo logFile = new FileInfo(file);
                if (!logFile.Exists)
                {
                    contentLog = null;
                    string error = String.Format(CultureInfo.InvariantCulture, "Content log file '{0}' was not found.", file);
                    errors = new[] { error };
                    return false;
                }

                Guid guid;
                // The status reader must find a GUID in the name, or the file is rejected before
                // its XML is read. The GUID itself is not used again in this method.
                if (!this._FileStatusReader.TryGetItemGuid(file, out guid))
                {
                    contentLog = null;
                    string error = String.Format(CultureInfo.InvariantCulture, "Content log file '{0}' has an invalid name. Content log files must have a guid as the name.", file);
                    errors = new[] { error };
                    return false;
                }

                // add some perfcounters
                var xtremeSw = new Stopwatch();
                xtremeSw.Start();
                XDocument xml = null;
                try
                {
                    // Parse failures are caught here so the first error names the XML step, with
                    // the exception message added as a second error. The load counter is increased
                    // only when loading succeeds, because the failure path returns before the
                    // stopwatch is stopped.
                    xml = XDocument.Load(file);
                }
                catch (Exception e)
                {
                    contentLog = null;
                    string error = String.Format(CultureInfo.InvariantCulture, "XML from content log file '{0}' could not be parsed.", file);
                    errors = new[] { error, e.Message };
                    return false;
                }
                xtremeSw.Stop();
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.LogServerXmlFileLoadTotalTime, xtremeSw.Elapsed.Ticks);

                // deserializing the object
                var serializationSw = new Stopwatch();
                serializationSw.Start();
                ContentLog temp = null;
                string[] deserializationErrors;
                // The deserialization counter below is increased whether or not deserialization
                // succeeds.
                var success = this._SerializerService.TryDeserialize(xml, out temp, out deserializationErrors);
                serializationSw.Stop();
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.LogServerXmlDeserializationTotalTime, serializationSw.Elapsed.Ticks);

                if (success)
                {
                    contentLog = temp;
                    errors = null;
                    return true;
                }

                contentLog = null;
                string deserialError = String.Format(CultureInfo.InvariantCulture, "Failed to deserialize content log file '{0}'.", file);
                // The error list starts with a message naming the file, followed by the
                // serializer's own errors. For example, two deserializer errors give an array of
                // three.
                errors = new[] { deserialError }.Concat(deserializationErrors).ToArray();
                return false;
            }
            catch (OutOfMemoryException)
            {
                // throw on fatal
                throw;
            }
            catch (Exception exception)
            {
                // Any other exception, such as one thrown by FileInfo for an invalid path, becomes
                // a false return. The errors are a generic message naming the file plus the
                // exception text.
                string error = String.Format(CultureInfo.InvariantCulture, "Failed to read content log file '{0}'.", file);
                errors = new[] { error, exception.Message };
                contentLog = null;
                return false;
            }
            finally
            {
                sw.Stop();
                TimeSpan span = sw.Elapsed;
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.LogServerLogFileReaderTotalTime, span.Ticks);
            }
        }

        #endregion IContentLogReader
    }
}
