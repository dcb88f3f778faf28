using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Threading;
using Daltemex.Common.Backbone.X509Certificates;

namespace Daltemex.Data
{
    /// <summary>The certificates a data-pipe client of this machine can present (RequestClientCertrificateList's answer).</summary>
    public class DPClientCertficateListEventArgs : EventArgs
    {
        public DPClientCertficateListEventArgs(CertificateRecord[] certificates)
        {
            Certificates = certificates;
        }

        /// <summary>The certificates found; empty when there are none.</summary>
        public CertificateRecord[] Certificates { get; private set; }
    }

    public partial class LocalBackboneServer
    {
        /// <summary>The stores a data-pipe client's certificate is taken from.</summary>
        private static readonly StoreName[] ClientCertificateStores = { StoreName.My };

        /// <summary>Raised on the local server's dispatcher with the certificates RequestClientCertrificateList found.</summary>
        public event EventHandler<DPClientCertficateListEventArgs> ReceivedDataPipeClientCertificateList;

        /// <summary>
        /// Lists, on a worker thread, the certificates with a private key in this machine's personal stores (of the
        /// current user and of the machine) that the data pipe's secure connections can present as their client
        /// certificate; the list comes as ReceivedDataPipeClientCertificateList.
        /// </summary>
        public void RequestClientCertrificateList()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var found = FindClientCertificates();
                _Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    ReceivedDataPipeClientCertificateList?.Invoke(this, new DPClientCertficateListEventArgs(found))));
            });
        }

        private static CertificateRecord[] FindClientCertificates()
        {
            var records = new List<CertificateRecord>();
            foreach (SupportedCertStoreType storeType in Enum.GetValues(typeof(SupportedCertStoreType)))
            {
                var location = storeType == SupportedCertStoreType.CurrentUser ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
                foreach (var name in ClientCertificateStores)
                {
                    var store = new X509Store(name, location);
                    try
                    {
                        store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                        foreach (var certificate in store.Certificates)
                        {
                            if (certificate.HasPrivateKey)
                            {
                                records.Add(new CertificateRecord
                                {
                                    StoreType = storeType,
                                    StoreName = name.ToString(),
                                    CertSubjectName = certificate.Subject,
                                    CertSha1Thumbprint = certificate.Thumbprint
                                });
                            }
                        }
                    }
                    catch (CryptographicException ex)
                    {
                        System.Diagnostics.Trace.TraceWarning("The certificate store {0}\\{1} was not read: {2}", location, name, ex.Message);
                    }
                    finally
                    {
                        store.Close();
                    }
                }
            }
            return records.ToArray();
        }
    }
}
