// Part of the xsp4 stand-in: ASP.NET's view of one HTTP exchange (headers, body, response).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;

namespace XspHost
{
    internal sealed class WorkerRequest : SimpleWorkerRequest
    {
        private readonly Exchange _exchange;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly byte[] _body;

        public WorkerRequest(Exchange exchange)
            : base(exchange.Path.TrimStart('/'), exchange.Query, TextWriter.Null)
        {
            _exchange = exchange;
            foreach (var header in exchange.Headers)
            {
                _headers[header[0]] = header[1];
            }

            _body = exchange.ReadBody();
        }

        public override string GetHttpVerbName() { return _exchange.Method; }

        public override string GetHttpVersion() { return _exchange.ProtocolVersion; }

        public override string GetUriPath() { return _exchange.Path; }

        public override string GetFilePath() { return _exchange.Path; }

        /// <summary>The whole path is the file path; the routes read what follows it as part of the path.</summary>
        public override string GetPathInfo() { return string.Empty; }

        public override string GetRawUrl() { return _exchange.Path + (_exchange.Query.Length > 0 ? "?" + _exchange.Query : string.Empty); }

        public override string GetRemoteAddress() { return _exchange.RemoteAddress; }

        public override int GetRemotePort() { return _exchange.RemotePort; }

        public override string GetLocalAddress() { return _exchange.LocalAddress; }

        public override int GetLocalPort() { return _exchange.LocalPort; }

        public override string GetServerVariable(string name)
        {
            return name == "APPL_PHYSICAL_PATH" ? HostingEnvironment.ApplicationPhysicalPath : base.GetServerVariable(name);
        }

        public override string GetKnownRequestHeader(int index)
        {
            string value;
            return _headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            return _headers.TryGetValue(name, out value) ? value : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return _headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0).Select(h => new[] { h.Key, h.Value }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return _body; }

        public override int GetPreloadedEntityBodyLength() { return _body.Length; }

        public override int GetTotalEntityBodyLength() { return _body.Length; }

        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { _exchange.Status(statusCode, statusDescription); }

        public override void SendKnownResponseHeader(int index, string value) { _exchange.Header(GetKnownResponseHeaderName(index), value); }

        public override void SendUnknownResponseHeader(string name, string value) { _exchange.Header(name, value); }

        public override void SendResponseFromMemory(byte[] data, int length) { _exchange.Write(data, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length < 0 ? file.Length - offset : length];
                var read = file.Read(buffer, 0, buffer.Length);
                _exchange.Write(buffer, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException("Files are sent by name.");
        }

        public override void EndOfRequest() { _exchange.End(); }
    }
}
