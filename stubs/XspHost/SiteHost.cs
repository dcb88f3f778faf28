// Part of the xsp4 stand-in: the object living in the site's application domain that runs each request
// through ASP.NET, and the request and response it is handed across from the listening domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;

namespace XspHost
{
    public class SiteHost : MarshalByRefObject
    {
        public void Process(Exchange exchange)
        {
            HttpRuntime.ProcessRequest(new WorkerRequest(exchange));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>One HTTP exchange of the listener, as the site's domain sees it.</summary>
    public class Exchange : MarshalByRefObject
    {
        private readonly HttpListenerContext _context;
        private readonly byte[] _body;

        public Exchange(HttpListenerContext context)
        {
            _context = context;
            using (var body = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(body);
                _body = body.ToArray();
            }
        }

        public string Method { get { return _context.Request.HttpMethod; } }

        public string Path { get { return _context.Request.Url.AbsolutePath; } }

        public string Query { get { return _context.Request.Url.Query.TrimStart('?'); } }

        public string ProtocolVersion { get { return "HTTP/" + _context.Request.ProtocolVersion; } }

        public string RemoteAddress { get { return _context.Request.RemoteEndPoint.Address.ToString(); } }

        public int RemotePort { get { return _context.Request.RemoteEndPoint.Port; } }

        public string LocalAddress { get { return _context.Request.LocalEndPoint.Address.ToString(); } }

        public int LocalPort { get { return _context.Request.LocalEndPoint.Port; } }

        public string[][] Headers
        {
            get
            {
                var headers = new List<string[]>();
                foreach (string name in _context.Request.Headers)
                {
                    headers.Add(new[] { name, _context.Request.Headers[name] });
                }

                return headers.ToArray();
            }
        }

        public byte[] ReadBody()
        {
            return _body;
        }

        public void Status(int code, string description)
        {
            _context.Response.StatusCode = code;
            _context.Response.StatusDescription = description;
        }

        /// <summary>The listener sets the length and the connection headers itself.</summary>
        public void Header(string name, string value)
        {
            if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                || name.Equals("Connection", StringComparison.OrdinalIgnoreCase) || name.Equals("Keep-Alive", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                _context.Response.ContentType = value;
            }
            else if (name.Equals("Location", StringComparison.OrdinalIgnoreCase))
            {
                _context.Response.RedirectLocation = value;
            }
            else
            {
                _context.Response.Headers.Add(name, value);
            }
        }

        public void Write(byte[] data, int length)
        {
            _context.Response.OutputStream.Write(data, 0, length);
        }

        public void End()
        {
            _context.Response.Close();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
