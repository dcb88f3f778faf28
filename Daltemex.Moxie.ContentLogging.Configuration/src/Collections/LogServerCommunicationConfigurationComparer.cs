using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Configuration.Collections
{
    /// <summary>Compares <see cref="ILogServerCommunicationConfiguration"/> objects based on their values.</summary>
    public class LogServerCommunicationConfigurationComparer : IComparer<ILogServerCommunicationConfiguration>
    {
        #region IComparer<ILogServerCommunicationConfiguration> Members

        /// <summary>Compares two <see cref="ILogServerCommunicationConfiguration"/> objects based on their values.</summary>
        /// <param name="x">The first <see cref="ILogServerCommunicationConfiguration"/> to check.</param>
        /// <param name="y">The second <see cref="ILogServerCommunicationConfiguration"/> to check.</param>
        /// <returns>
        /// -1 if <paramref name="x"/> has values that would sort it before <paramref name="y"/>,
        /// 1 if <paramref name="x"/> has values that would sort it after <paramref name="y" />,
        /// zero if they are the same.
        /// </returns>
        public int Compare(ILogServerCommunicationConfiguration x, ILogServerCommunicationConfiguration y)
        {
            // Nulls sort first and two nulls are equal, matching the other configuration
            // comparers.
            if (x == null && y != null)
            {
                return -1;
            }

            if (y == null && x != null)
            {
                return 1;
            }

            if (x == null && y == null)
            {
                return 0;
            }

            int compareResult = 0;
            // Server name is the primary key and ignores case, so "LOGSRV" equals "logsrv".
            compareResult = string.Compare(x.LogServerName, y.LogServerName, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // Ports and protocol are checked in a fixed order; changing it changes how sorted
            // lists are ordered, not which items are equal.
            compareResult = x.HttpPort.CompareTo(y.HttpPort);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = x.HttpsPort.CompareTo(y.HttpsPort);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // Compares the enum's underlying values.
            compareResult = x.Protocol.CompareTo(y.Protocol);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // Certificate fields are case-insensitive, so values differing only in case compare
            // equal.
            compareResult = string.Compare(x.ClientCertificate, y.ClientCertificate, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = string.Compare(x.CertificateStore, y.CertificateStore, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = string.Compare(x.Certificate, y.Certificate, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            return 0;
        }

        #endregion
    }
}
