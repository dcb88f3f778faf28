// Stand-in for IPWorks' Certificate: a certificate named by store type, store name and its
// encoded bytes. When the store holds the same certificate with its private key, that copy is
// used, so it can serve as a TLS client certificate.
using System;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.IPWorks
{
  public partial class Certificate
  {
    public Certificate(CertStoreTypes storeType, string store, string storePassword, byte[] encoded)
    {
      StoreType = storeType;
      Store = store;
      StorePassword = storePassword;
      Encoded = encoded;
    }

    public CertStoreTypes StoreType { get; private set; }
    public string Store { get; private set; }
    public string StorePassword { get; private set; }
    public byte[] Encoded { get; private set; }

    internal X509Certificate2 ToX509()
    {
      if (Encoded == null) { return null; }
      var plain = new X509Certificate2(Encoded);
      if (string.IsNullOrEmpty(Store)) { return plain; }
      var location = StoreType == CertStoreTypes.cstUser ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
      var x509Store = new X509Store(Store, location);
      try
      {
        x509Store.Open(OpenFlags.ReadOnly);
        foreach (X509Certificate2 candidate in x509Store.Certificates.Find(X509FindType.FindByThumbprint, plain.Thumbprint, false))
        {
          if (candidate.HasPrivateKey) { return candidate; }
        }
      }
      catch (Exception)
      {
        // A store that cannot be opened leaves the certificate without its private key.
      }
      finally
      {
        x509Store.Close();
      }
      return plain;
    }
  }
}
