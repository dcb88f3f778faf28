// Stand-in for IPWorks' CertMgr (certificate listing) and the Certificate members 060 reads, over the
// framework's X509Store: only the members the suite calls.
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.IPWorks
{
  public class CertMgrCertListEventArgs : EventArgs
  {
    public CertMgrCertListEventArgs(byte[] certEncodedB) { CertEncodedB = certEncodedB; }
    /// <summary>The certificate's encoded (DER) bytes.</summary>
    public byte[] CertEncodedB { get; private set; }
  }

  /// <summary>Lists the certificates of a system store (user or machine, by store name).</summary>
  public class CertMgr
  {
    /// <summary>The vendor's runtime licence line; taken as any value.</summary>
    public string RuntimeLicense { get; set; }
    public CertStoreTypes CertStoreType { get; set; }
    public string CertStore { get; set; }

    /// <summary>Raised once per certificate of the store, during ListStoreCertificates.</summary>
    public event EventHandler<CertMgrCertListEventArgs> OnCertList;

    public void ListStoreCertificates()
    {
      var location = CertStoreType == CertStoreTypes.cstUser ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
      var store = new X509Store(CertStore, location);
      store.Open(OpenFlags.ReadOnly);
      try
      {
        foreach (X509Certificate2 certificate in store.Certificates)
        {
          var handler = OnCertList;
          if (handler != null) { handler(this, new CertMgrCertListEventArgs(certificate.RawData)); }
        }
      }
      finally
      {
        store.Close();
      }
    }
  }

  public partial class Certificate : IDisposable
  {
    private X509Certificate2 _Parsed;

    /// <summary>A certificate from its encoded bytes.</summary>
    public Certificate(byte[] encoded)
      : this(CertStoreTypes.cstUser, null, null, encoded)
    {
    }

    private X509Certificate2 Parsed { get { return _Parsed ?? (_Parsed = new X509Certificate2(Encoded)); } }

    /// <summary>The subject's distinguished name ("CN=..., OU=..., O=...").</summary>
    public string Subject { get { return Parsed.Subject; } }

    /// <summary>The SHA-1 thumbprint in hexadecimal.</summary>
    public string ThumbprintSHA1 { get { return Parsed.Thumbprint; } }

    /// <summary>The end of the validity period, as text (invariant "yyyy-MM-dd HH:mm:ss").</summary>
    public string ExpirationDate { get { return Parsed.NotAfter.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); } }

    public void Dispose()
    {
      if (_Parsed != null) { _Parsed.Reset(); _Parsed = null; }
    }
  }
}
