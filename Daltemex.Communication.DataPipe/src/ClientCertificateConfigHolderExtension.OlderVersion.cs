using System.Collections.Generic;
using nsoftware.IPWorks;

namespace Daltemex.Communication.DataPipe
{
  /// <summary>
  /// This class contains extension methods for a client certificate configuration holder.
  /// </summary>
  public static class ClientCertificateConfigHolderExtension
  {
    /// <summary>
    /// Gets the type of the store.
    /// </summary>
    /// <param name="config">The config.</param>
    public static CertStoreTypes GetStoreType(this IDictionary<int, string> config)
    {
      // Missing, unparsable or out-of-range values all fall back to store type 0, so the caller
      // always gets a defined enum value.
      CertStoreTypes storeType = 0;
      if (config.ContainsKey(ClientCertHelper.KEY_STORE_TYPE))
      {
        int type = int.MinValue;
        if (int.TryParse(config[ClientCertHelper.KEY_STORE_TYPE], out type))
        {
          // Only the raw values 0, 1 and 2 are accepted; for example "5" or "-1" becomes 0 rather
          // than an undefined enum value.
          if (type >= 3 || type < 0) { type = 0; }

          storeType = (CertStoreTypes)type;
        }
      }

      return storeType;
    }

    /// <summary>
    /// Gets the name of the store.
    /// </summary>
    /// <param name="config">The config.</param>
    public static string GetStoreName(this IDictionary<int, string> config)
    {
      // A missing key yields an empty string, never null, so callers can pass the result straight
      // into the certificate lookup.
      string storeName = string.Empty;
      if (config.ContainsKey(ClientCertHelper.KEY_STORE_NAME))
      {
        storeName = config[ClientCertHelper.KEY_STORE_NAME];
      }

      return storeName;
    }

    /// <summary>
    /// Gets the store password.
    /// </summary>
    /// <param name="config">The config.</param>
    public static string GetStorePassword(this IDictionary<int, string> config)
    {
      string storePassword = string.Empty;
      if (config.ContainsKey(ClientCertHelper.KEY_STORE_PASSWORD))
      {
        storePassword = config[ClientCertHelper.KEY_STORE_PASSWORD];
      }

      return storePassword;
    }

    /// <summary>
    /// Gets the name of the subject.
    /// </summary>
    /// <param name="config">The config.</param>
    public static string GetSubjectName(this IDictionary<int, string> config)
    {
      string subjectName = string.Empty;
      if (config.ContainsKey(ClientCertHelper.KEY_CERT_SUBJECT_NAME))
      {
        subjectName = config[ClientCertHelper.KEY_CERT_SUBJECT_NAME];
      }

      return subjectName;
    }

    /// <summary>
    /// Gets the certificate sha1 thumbprint.
    /// </summary>
    /// <param name="config">The config.</param>
    public static string GetCertificateSha1Thumbprint(this IDictionary<int, string> config)
    {
      string sha1Thumbprint = string.Empty;
      if (config.ContainsKey(ClientCertHelper.KEY_CERT_SHA1_THUMBPRINT))
      {
        sha1Thumbprint = config[ClientCertHelper.KEY_CERT_SHA1_THUMBPRINT];
      }

      return sha1Thumbprint;
    }
  }
}
