using System;

namespace Daltemex.Data
{
    public partial class BackboneDataItem
    {
        /// <summary>
        /// Raised when IsValueLatest changes. The data server sends this client every change of an item's value as it is
        /// made, so the value an item holds is always the latest and this is not raised.
        /// </summary>
        public event EventHandler IsValueLatestChanged
        {
            add { }
            remove { }
        }

        /// <summary>Whether the value held is the data server's latest: always, as every change is sent to the clients.</summary>
        public bool IsValueLatest
        {
            get { return true; }
        }
    }
}
