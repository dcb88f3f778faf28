using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using Daltemex.QuickLink.WebSite.Models;

namespace Daltemex.QuickLink.WebSite.Handlers
{
    public class Upload : IHttpHandler
    {
        /// <summary>
        /// The JavaScript serializer
        /// </summary>
        private readonly JavaScriptSerializer javaScriptSerializer;

        /// <summary>
        /// Gets the name of the storage root.
        /// </summary>
        /// <value>The name of the storage root.</value>
        private string StorageRoot
        {
            get{ return Path.Combine(HttpContext.Current.Server.MapPath("~/Content/Upload/temp/")); }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Upload" /> class.
        /// </summary>
        public Upload()
        {
            javaScriptSerializer = new JavaScriptSerializer {MaxJsonLength = 41943040};
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="context">The context.</param>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.AddHeader("Pragma", "no-cache");
            context.Response.AddHeader("Cache-Control", "private, no-cache");           
            HandleMethod(context);
        }


        /// <summary>
        /// When implemented by a class, gets a value indicating whether another request can use the <see cref="T:System.Web.IHttpHandler" /> instance.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Web.IHttpHandler" /> instance is reusable; otherwise, false.</returns>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Handles the method.
        /// </summary>
        /// <param name="context">The context.</param>
        private void HandleMethod(HttpContext context)
        {
            switch (context.Request.HttpMethod)
            {
                case "POST":
                case "PUT":
                    UploadFile(context);
                    break;
                default:
                    context.Response.ClearHeaders();
                    context.Response.StatusCode = 405;
                    break;
            }
        }

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="context">The context.</param>
        private void UploadFile(HttpContext context)
        {
            var statuses = new List<FileStatus>();
            var headers = context.Request.Headers;

            if (string.IsNullOrEmpty(headers["X-File-Name"]))
            {
                UploadWholeFile(context, statuses);
            }
            else
            {
                UploadPartialFile(headers["X-File-Name"], context, statuses);
            }

            WriteJsonIframeSafe(context, statuses);
        }

        /// <summary>
        /// Uploads the partial file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="context">The context.</param>
        /// <param name="statusCollection">The status collection.</param>
        /// <exception cref="System.Web.HttpRequestValidationException">Attempt to upload chunked file containing more than one fragment per request</exception>
        private void UploadPartialFile(string fileName, HttpContext context, List<FileStatus> statusCollection)
        {
            if (context.Request.Files.Count != 1) 
                throw new HttpRequestValidationException("Attempt to upload chunked file containing more than one fragment per request");

            if (!Directory.Exists(StorageRoot))
                Directory.CreateDirectory(StorageRoot);

            var inputStream = context.Request.Files[0].InputStream;
            string fullName = StorageRoot + Path.GetFileName(context.Request.QueryString.Get("ticket")) + ".tmp";

            IsFileAllowed(Path.GetFileName(fileName));

            using (FileStream fs = new FileStream(fullName, FileMode.Append, FileAccess.Write))
            {
                var buffer = new byte[1024];

                var bytesRead = inputStream.Read(buffer, 0, 1024);
                while (bytesRead > 0)
                {
                    fs.Write(buffer, 0, bytesRead);
                    bytesRead = inputStream.Read(buffer, 0, 1024);
                }
                fs.Flush();
                fs.Close();
            }

             statusCollection.Add(new FileStatus(new FileInfo(fullName)));
        }

        /// <summary>
        /// Uploads the whole file.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="statusCollection">The status collection.</param>
        private void UploadWholeFile(HttpContext context, List<FileStatus> statusCollection)
        {
            if (!Directory.Exists(StorageRoot))
            {
                Directory.CreateDirectory(StorageRoot);
            }

            var tempFileName = Path.GetFileName(context.Request.QueryString.Get("ticket")) + ".tmp";
            for (var i = 0; i < context.Request.Files.Count; i++)
            {
                var file = context.Request.Files[i];
                var fullName = StorageRoot + tempFileName;

                IsFileAllowed(Path.GetFileName(file.FileName));
                file.SaveAs(fullName);

                string fileName = Path.GetFileName(file.FileName);
                statusCollection.Add(new FileStatus(fileName, file.ContentLength, fullName));
            }
        }

        /// <summary>
        /// Writes the json iframe safe.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="statusCollection">The status collection.</param>
        private void WriteJsonIframeSafe(HttpContext context, List<FileStatus> statusCollection)
        {
            context.Response.AddHeader("Vary", "Accept");

            try
            {
                if (context.Request["HTTP_ACCEPT"].Contains("application/json"))
                {
                    context.Response.ContentType = "application/json";
                }
                else
                {
                    context.Response.ContentType = "text/plain";
                }
            }
            catch
            {
                context.Response.ContentType = "text/plain";
            }

            var uploadResult = javaScriptSerializer.Serialize(statusCollection.ToArray());

            context.Response.Write(uploadResult);
        }

        /// <summary>
        /// Determines whether [is file allowed] [the specified file name].
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void IsFileAllowed(string fileName)
        {
            
        }
    }
}
