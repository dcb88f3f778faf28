/*
 * Declares the WCF REST contract of a log server. Clients upload container files and status
 * request files as raw request bodies, read a status stream, and delete a status entry, each
 * addressed by forest, domain and client identifier segments. Every operation has a plain form and
 * a Secure form that adds a passphrase path segment. The two forms differ by segment count or by
 * path prefix, so their templates never clash.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Web;

    /// <summary>
    /// REST contract. Path segments come from URI templates, and the unbound Stream parameter
    /// carries the request body.
    /// </summary>
    [ServiceContract]
    public interface ICommunicationLoggerServer
    {
        /// <summary>
        /// WebInvoke without a Method defaults to POST, and fileName fills one path segment, so a
        /// name containing a slash would not match this template.
        /// </summary>
        [FaultContract(typeof(InvalidOperationException))]
        [WebInvoke(UriTemplate = "UploadContainer/{fileName}")]
        [OperationContract]
        [Description("Upload a container file")]
        [FaultContract(typeof(LogServerFault))]
        void UploadContainer(string fileName, Stream fileContents);

        /// <summary>
        /// Shares its prefix with UploadContainer and is chosen when five segments follow; the
        /// passphrase travels in the URI path.
        /// </summary>
        [FaultContract(typeof(LogServerFault))]
        [FaultContract(typeof(InvalidOperationException))]
        [OperationContract]
        [Description("Upload a container file")]
        [WebInvoke(UriTemplate = "UploadContainer/{fileName}/{forest}/{domain}/{clientIdentifier}/{passphrase}")]
        void UploadContainerSecure(string fileName, Stream fileContents, string forest, string domain, string clientIdentifier, string passphrase);

        /// <summary>
        /// Despite being a read, this is POST because no Method is set; the returned Stream becomes
        /// the response body as is.
        /// </summary>
        [FaultContract(typeof(LogServerFault))]
        [OperationContract]
        [Description("Get Status")]
        [WebInvoke(UriTemplate = "GetStatus/{forest}/{domain}/{clientIdentifier}")]
        Stream GetStatus(string forest, string domain, string clientIdentifier);
           

        /// <summary>
        /// Same path shape as GetStatus, plus a passphrase segment; the segment count decides which
        /// operation is called.
        /// </summary>
        [WebInvoke(UriTemplate = "GetStatus/{forest}/{domain}/{clientIdentifier}/{passphrase}")]
        [FaultContract(typeof(LogServerFault))]
        [OperationContract]
        [Description("Get Status")]
        Stream GetStatusSecure(string forest, string domain, string clientIdentifier, string passphrase);

        /// <summary>
        /// Only this pair uses DELETE, so a POST to this path matches no operation.
        /// </summary>
        [OperationContract]
        [Description("Delete the status file.")]
        [WebInvoke(UriTemplate = "DeleteStatus/{forest}/{domain}/{clientIdentifier}", Method = "DELETE")]
        [FaultContract(typeof(LogServerFault))]
        void DeleteStatus(string forest, string domain, string clientIdentifier);

        [FaultContract(typeof(LogServerFault))]
        [OperationContract]
        [Description("Delete the status file.")]
        [WebInvoke(UriTemplate = "DeleteStatus/{forest}/{domain}/{clientIdentifier}/{passphrase}", Method = "DELETE")]
        void DeleteStatusSecure(string forest, string domain, string clientIdentifier, string passphrase);

        /// <summary>
        /// The secure variant below uses a different prefix rather than extra segments alone.
        /// </summary>
        [FaultContract(typeof(LogServerFault))]
        [FaultContract(typeof(InvalidOperationException))]
        [OperationContract]
        [Description("Upload a status request file")]
        [WebInvoke(UriTemplate = "UploadStatusRequest/{fileName}")]
        void UploadStatusRequest(string fileName, Stream fileContents);

        [FaultContract(typeof(InvalidOperationException))]
        [FaultContract(typeof(LogServerFault))]
        [WebInvoke(UriTemplate = "UploadStatusRequestSecure/{fileName}/{forest}/{domain}/{clientIdentifier}/{passphrase}")]
        [OperationContract]
        [Description("Upload a status request file with https passphrase")]
        void UploadStatusRequestSecure(string fileName, Stream fileContents, string forest, string domain, string clientIdentifier, string passphrase);
    }
}
