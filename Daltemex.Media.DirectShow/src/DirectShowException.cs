/*
 * Defines an exception that carries a numeric DirectShow result code with its message, plus a
 * factory that builds the message for an HRESULT through the error-text lookup.
 */
using System;
using System.Runtime.Serialization;

using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    [Serializable]
    public class DirectShowException : Exception
    {
        /// <summary>
        /// Remains zero when built by the parameterless or serialization constructors, because only
        /// the code-taking constructors assign it.
        /// </summary>
        public int ErrorCode { get; private set; }

        public DirectShowException() { }

        public DirectShowException(int errorCode, string message)
            : this(errorCode, message, null)
        {
        }

        public DirectShowException(int errorCode, string message, Exception inner)
            : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        protected DirectShowException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
        }

        public static DirectShowException FromHResult(int hresult)
        {
            string message = DirectShowError.GetErrorText(hresult);
            return new DirectShowException(hresult, message);
        }
    }
}
