/*
 * Helpers for WCF web operations that read conditional request headers and set response status,
 * caching, ETag, expiry and content headers. Each method takes an optional WebOperationContext and
 * falls back to WebOperationContext.Current. When neither exists it does nothing, or returns an
 * empty string. Content type comes from looking up the file extension in a MIME table built once
 * on first use. SendAsFile combines that with a Content-Disposition header so the client treats
 * the body as a download.
 */
namespace Daltemex.Net
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.ServiceModel.Web;
	using System.Text.RegularExpressions;

	using Raize.CodeSiteLogging;

	#region Data

	public static class Http
	{
		/// <summary>
		/// Creates a MIME type dictionary.  It is built once and held by a Lazy instance,
		/// so it is not created each time a content type is looked up.
		/// </summary>
		/// <returns>A new Dictionary with the extensions as keys and MIME types as values.</returns>
		private static Dictionary<string, string> CreateMimeTypes()
		{
			// Keys are lowercase and the dictionary uses the default case-sensitive comparer,
			// which is why SetContentType lowercases the extension before lookup.
			var mimeTypes = new Dictionary<string, string>(65)
				{
					// IMAGE
					{ "jpe", "image/jpeg" },
					{ "jpeg", "image/jpeg" },
					{ "jpg", "image/jpeg" },
					{ "png", "image/png" },
					{ "gif", "image/gif" },
					{ "bmp", "image/bmp" },
					{ "tif", "image/tiff" },
					{ "tiff", "image/tiff" },
					{ "svg", "image/svg+xml" },
					{ "ico", "image/x-icon" },

					// AUDIO
					{ "rmi", "audio/mid" },
					{ "mid", "audio/mid" },
					{ "mp3", "audio/mpeg" },
					{ "m3u", "audio/x-mpegurl" },
					{ "wav", "audio/x-wav" },

					// VIDEO
					{ "mpa", "video/mpeg" },
					{ "mpe", "video/mpeg" },
					{ "mpeg", "video/mpeg" },
					{ "mpg", "video/mpeg" },
					{ "mov", "video/quicktime" },
					{ "qt", "video/quicktime" },
					{ "avi", "video/x-msvideo" },
					{ "asf", "video/x-ms-asf" },
					{ "asx", "video/x-ms-asf" },
					{ "asr", "video/x-ms-asf" },

					// TEXT
					{ "css", "text/css" },
					{ "csv", "text/csv" },
					{ "txt", "text/plain" },
					{ "rtx", "text/richtxt" },
					{ "html", "text/html" },
					{ "htm", "text/html" },
					{ "xml", "text/xml" },

					// OFFICE
					{ "xla", "  application/vnd.ms-excel" },
					{ "xlc", "  application/vnd.ms-excel" },
					{ "xlm", "  application/vnd.ms-excel" },
					{ "xls", "  application/vnd.ms-excel" },
					{ "xlt", "  application/vnd.ms-excel" },
					{ "xlw", "  application/vnd.ms-excel" },
					{ "msg", "  application/vnd.ms-outlook" },
					{ "dot", "application/msword" },
					{ "doc", "application/msword" },
					{ "pps", "application/vnd.ms-powerpoint" },
					{ "pot", "application/vnd.ms-powerpoint" },
					{ "ppt", "application/vnd.ms-powerpoint" },

					// EXTERNAL
					{ "zip", "application/zip" },
					{ "pdf", "application/pdf" },
					{ "exe", "application/octet-stream" }
				};

			return mimeTypes;
		}

		/// <summary>
		/// Holds our lazily-initialized dictionary of MIME types.
		/// </summary>
		private static Lazy<Dictionary<string, string>> _MimeTypes =
		    new Lazy<Dictionary<string, string>>(CreateMimeTypes, true);

		/// <summary>
		/// Example: "Q1 Report.pdf" sets Content-Type application/pdf and Content-Disposition
		/// "attachment; filename=Q1%20Report.pdf". Only spaces are escaped. An unknown extension
		/// still gets the disposition header but no content type.
		/// </summary>
		public static void SendAsFile( string filename, WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				SetContentType( filename, operationContext );
				operationContext.OutgoingResponse.Headers.Add( "Content-Disposition", String.Concat( "attachment; filename=", filename.Replace(" ", "%20") ) );
			}
		}

		public static void WriteOKResponse( string statusDescription = "", WebOperationContext operationContext = null )
		{
			WriteResponse( HttpStatusCode.OK, statusDescription, operationContext );
		}

		public static void WriteResponse( HttpStatusCode statusCode, string statusDescription = "", WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				operationContext.OutgoingResponse.StatusCode = statusCode;
				// A null, empty or whitespace description leaves the framework's default
				// description for the status code.
				if ( !String.IsNullOrWhiteSpace( statusDescription ) )
					operationContext.OutgoingResponse.StatusDescription = statusDescription;
			}
		}

		public static string GetIfNoneMatch( WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				// The header indexer gives null when the client sent no If-None-Match, so callers
				// may get null as well as the empty string returned without a context.
				return operationContext.IncomingRequest.Headers[HttpRequestHeader.IfNoneMatch];
			}
			return String.Empty;
		}

		public static string GetIfMatch( WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				return operationContext.IncomingRequest.Headers[HttpRequestHeader.IfMatch];
			}
			return String.Empty;
		}

		public static void SetETag( string etag, WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				operationContext.OutgoingResponse.ETag = etag;
			}
		}

		public static void SetDontCache( WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				operationContext.OutgoingResponse.Headers[HttpResponseHeader.CacheControl] = "no-cache";
				operationContext.OutgoingResponse.Headers[HttpResponseHeader.Pragma] = "no-cache";
			}
		}

		public static void SetExpires( DateTime time, WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				// The "r" format labels the value GMT without converting it, so the time is made
				// UTC first. A local 14:00 at UTC+2 is written as 12:00:00 GMT.
				operationContext.OutgoingResponse.Headers[HttpResponseHeader.Expires] = time.ToUniversalTime().ToString( "r" );
			}
		}

		/// <summary>
		/// Despite the parameter name, a full filename works: the text after the last dot is used,
		/// e.g. "Show.Logo.PNG" gives "png".
		/// </summary>
		public static void SetContentType( string extension, WebOperationContext operationContext = null )
		{
			if ( operationContext == null )
				operationContext = WebOperationContext.Current;

			if ( operationContext != null )
			{
				// RightToLeft makes the rightmost run of letters and digits after a dot win, so
				// "archive.tar.gz" gives "gz". A name with no dot finds no match, so no content
				// type is set.
				var ext = Regex.Match( extension, @"(?<=\.)[a-zA-Z0-9]+", RegexOptions.RightToLeft ).Value.ToLower();
				string mimeType;
				// Extensions missing from the table leave any existing ContentType unchanged.
				if ( _MimeTypes.Value.TryGetValue( ext, out mimeType ) )
				{
					operationContext.OutgoingResponse.ContentType = mimeType;
				}
			}
		}
	}

	#endregion
}
