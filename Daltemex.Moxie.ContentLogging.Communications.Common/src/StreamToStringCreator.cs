/*
 * Reads an entire stream into a string using a chosen encoding or UTF-8. GetString checks the
 * chunk size, then reads through a StreamReader until it returns no more characters. Closing that
 * reader also closes the source stream, so in practice an instance is good for one read. Close
 * only marks the instance closed and drops its reference; after that, GetString with a valid size
 * throws InvalidOperationException.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.IO;
    using System.Text;

    public class StreamToStringCreator
    {
        private System.IO.Stream _SourceStream;
        private bool _IsClosed;

        private StreamToStringCreator()
        {
        }

        public StreamToStringCreator(System.IO.Stream sourceStream)
        {
            if (sourceStream == null)
            {
                throw new System.ArgumentNullException("sourceStream");
            }

            _SourceStream = sourceStream;
        }


        public string GetString(int maxReadBufferSize, System.Text.Encoding encoding)
        {
            if (encoding == null)
            {
                throw new System.ArgumentNullException("encoding");
            }

            // The 256-character floor applies to both overloads; there is no upper limit, and the
            // value sets the char buffer size directly.
            if (maxReadBufferSize < 256)
            {
                throw new System.ArgumentOutOfRangeException("maxReadBufferSize", "must be equal or greather  than 256");
            }

            return GetStringFromStream(_SourceStream, maxReadBufferSize, encoding);

        }

        public string GetString(int maxReadBufferSize)
        {
            if (maxReadBufferSize < 256)
            {
                throw new System.ArgumentOutOfRangeException("maxReadBufferSize", "must be equal or greather  than 256");
            }

            return GetStringFromStream(_SourceStream, maxReadBufferSize);
        }

        public void Close()
        {
            CloseInternal();
        }

        private string GetStringFromStream(System.IO.Stream responseStrem, int maxReadBufferSize, Encoding enconding)
        {
            if (_IsClosed)
            {
                throw new System.InvalidOperationException("object in closed state");
            }

            StringBuilder xml = null;
            string response = null;
            StreamReader streamResponse = null;

            try
            {
                streamResponse = new StreamReader(responseStrem, enconding);
                char[] buffer = new char[maxReadBufferSize];
                // Example: 600 characters with a 256 buffer may arrive as 256, 256 and 88, and the
                // following 0 ends the loop, its zero-length append adding nothing. An empty
                // stream yields an empty string, not null.
                int totalSize = streamResponse.Read(buffer, 0, maxReadBufferSize);
                xml = new StringBuilder();
                xml.Append(buffer, 0, totalSize);

                while (totalSize > 0)
                {
                    totalSize = streamResponse.Read(buffer, 0, maxReadBufferSize);
                    xml.Append(buffer, 0, totalSize);
                }
            }
            finally
            {
                if (streamResponse != null)
                {
                    // StreamReader.Close also closes the underlying stream, even when reading
                    // threw.
                    streamResponse.Close();

                }
            }

            if (xml != null)
            {
                response = xml.ToString();
            }

            return response;
        }
        private string GetStringFromStream(System.IO.Stream responseStrem, int maxReadBufferSize)
        {
            // Used by GetString(int); the result matches calling the other overload with UTF-8.
            Encoding enconding = System.Text.Encoding.GetEncoding("utf-8");

            return GetStringFromStream(responseStrem, maxReadBufferSize, enconding);
        }

        private void CloseInternal()
        {
            // The stream itself is not closed here; only the reference is dropped.
            this._IsClosed = true;
            this._SourceStream = null;
        }
    }
}
