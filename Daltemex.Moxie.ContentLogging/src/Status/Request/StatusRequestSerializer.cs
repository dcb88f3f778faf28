/*
 * Converts status request records to and from a two-column text form, one "LogId,ContainerId" line
 * per record. It also wraps that text as bytes or as a MemoryStream in an encoding the caller
 * chooses. The byte and stream writers build on GetCsvString, and each reading overload reduces
 * its input to a string and ends in GetRecords(string). Writing and reading only round-trip when
 * the line break that AppendLine writes is "\r\n", because that is the only separator the parser
 * splits on.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
namespace Daltemex.Moxie.ContentLogging.Status.Request
{
    public class StatusRequestSerializer
    {
        /// <summary>
        /// Formats each record's two values with the invariant culture, each line followed by
        /// Environment.NewLine. An empty sequence gives an empty string.
        /// </summary>
        public string GetCsvString(IEnumerable<StatusRequestRecord> records)
        {
            if (records == null)
            {
                throw new System.ArgumentNullException("records");
            }
            var stringBuilder = new StringBuilder();
            string lineToAdd;
            foreach (var record in records)
            {
                lineToAdd = string.Format(CultureInfo.InvariantCulture, "{0},{1}", record.LogId, record.ContainerId);
                stringBuilder.AppendLine(lineToAdd);
            }
            return stringBuilder.ToString();
        }

        public StatusRequestRecord[] GetRecords(string s)
        {
            if (s == null)
            {
                throw new System.ArgumentNullException("s");
            }
            // Blank or whitespace-only input yields an empty array instead of a parse error.
            if (s.Trim().Length == 0)
            {
                return new StatusRequestRecord[0];
            }
            var output = new StatusRequestRecordCollection();
            // Empty entries are dropped, so the trailing line break from GetCsvString and any
            // blank lines add no records.
            var lines = s.Split(new string[] {"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
            string[] tokens;
            System.Guid logid, containerid;
            foreach (var line in lines)
            {
                tokens = line.Split(new char[] {','});
                // Lines with fewer than two comma-separated values are skipped without error, and
                // values after the second are ignored.
                if (tokens.Length >= 2)
                {
                    // Guid.Parse throws FormatException for a malformed value, which aborts the
                    // whole call rather than skipping the line.
                    logid = System.Guid.Parse(tokens[0]);
                    containerid = System.Guid.Parse(tokens[1]);
                    output.Add(logid, containerid);
                }
            }
            return output.ToArray();
        }

        public byte[] GetCsvBytes(IEnumerable<StatusRequestRecord> records, Encoding encoding)
        {
            if (records == null)
            {
                throw new System.ArgumentNullException("records");
            }
            if (encoding == null)
            {
                throw new System.ArgumentNullException("encoding");
            }
            return encoding.GetBytes(GetCsvString(records));
        }

        public StatusRequestRecord[] GetRecords(byte[] b, Encoding encoding)
        {
            if (b == null)
            {
                throw new System.ArgumentNullException("b");
            }
            // An empty array returns before the encoding check, so a null encoding is accepted in
            // that case.
            if (b.Length == 0)
            {
                return new StatusRequestRecord[0];
            }
            if (encoding == null)
            {
                throw new System.ArgumentNullException("encoding");
            }
            return GetRecords(encoding.GetString(b));
        }

        /// <summary>
        /// The returned stream is not disposed here, and the caller owns it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope")]
        public MemoryStream GetCsvStream(IEnumerable<StatusRequestRecord> records, Encoding encoding)
        {
            if (records == null)
            {
                throw new System.ArgumentNullException("records");
            }
            if (encoding == null)
            {
                throw new System.ArgumentNullException("encoding");
            }

            var data = GetCsvBytes(records, encoding);
            var output = new MemoryStream();
            output.Write(data, 0, data.Length);
            output.Flush();
            // Rewound so the caller can read from the start without seeking.
            output.Position = 0;
            return output;
        }

        public StatusRequestRecord[] GetRecords(MemoryStream stream, Encoding encoding)
        {
            if (stream == null)
            {
                throw new System.ArgumentNullException("stream");
            }
            if (encoding == null)
            {
                throw new System.ArgumentNullException("encoding");
            }
            // ToArray copies the whole buffer regardless of Position, so this reset only leaves
            // the caller's stream rewound after the call.
            if (stream.Position != 0)
            {
                stream.Position = 0;
            }
            return GetRecords(stream.ToArray(), encoding);
        }
    }
}
