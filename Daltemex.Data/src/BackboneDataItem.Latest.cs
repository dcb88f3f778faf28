using System;

namespace Daltemex.Data
{
    public partial class BackboneDataItem
    {
        /// <summary>
        /// Whether the value here is the data server's latest. This library keeps every item's value in step with the
        /// data server (each change is pushed to the clients, and file items keep their content as their value), so it
        /// always is.
        /// </summary>
        public bool IsValueLatest
        {
            get { return true; }
        }

        /// <summary>Raised when a file item's download makes its value the latest; this library downloads no files.</summary>
        public event EventHandler IsValueLatestChanged;
    }
}
