using System;

namespace Daltemex.Data
{
    public class DataServerException : Exception
    {
        public DataServerException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The data server refused the request (licence and registration requests).</summary>
    public class DataServerRefusedException : DataServerException
    {
        public DataServerRefusedException(string message)
            : base(message)
        {
        }
    }
}
