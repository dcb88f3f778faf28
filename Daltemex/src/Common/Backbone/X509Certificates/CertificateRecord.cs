using System;
using System.Xml.Linq;

namespace Daltemex.Common.Backbone.X509Certificates
{
    /// <summary>
    /// A certificate of a machine's certificate stores as the data pipe's secure connections name it: the store it is in
    /// (the store location and the store's name) and the certificate's subject and SHA-1 thumbprint.
    /// </summary>
    public class CertificateRecord
    {
        public SupportedCertStoreType StoreType { get; set; }

        public string StoreName { get; set; }

        public string CertSubjectName { get; set; }

        public string CertSha1Thumbprint { get; set; }
    }

    /// <summary>
    /// Keeps a certificate record as text (a client certificate setting of the data pipe):
    /// &lt;CertificateRecord StoreType="LocalMachine" StoreName="My" SubjectName="CN=..." Sha1Thumbprint="..." /&gt;.
    /// </summary>
    public static class CertificateRecordSerializer
    {
        private const string RecordElementName = "CertificateRecord";

        /// <summary>The record's text; an empty record element for no record.</summary>
        public static string GetXmlString(CertificateRecord record)
        {
            var element = new XElement(RecordElementName);
            if (record != null)
            {
                element.SetAttributeValue("StoreType", record.StoreType);
                element.SetAttributeValue("StoreName", record.StoreName);
                element.SetAttributeValue("SubjectName", record.CertSubjectName);
                element.SetAttributeValue("Sha1Thumbprint", record.CertSha1Thumbprint);
            }
            return element.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The record of the text; null for a record element without a store type.</summary>
        /// <exception cref="System.Xml.XmlException">The text is not XML.</exception>
        /// <exception cref="FormatException">The text is no certificate record, or its store type is unknown.</exception>
        public static CertificateRecord GetRecord(string xml)
        {
            var element = XElement.Parse(xml);
            if (element.Name != RecordElementName)
            {
                throw new FormatException("'" + element.Name + "' is not a certificate record.");
            }
            var storeType = (string)element.Attribute("StoreType");
            if (storeType == null)
            {
                return null;
            }
            SupportedCertStoreType type;
            if (!Enum.TryParse(storeType, true, out type) || !Enum.IsDefined(typeof(SupportedCertStoreType), type))
            {
                throw new FormatException("'" + storeType + "' is not a certificate store type.");
            }
            return new CertificateRecord
            {
                StoreType = type,
                StoreName = (string)element.Attribute("StoreName"),
                CertSubjectName = (string)element.Attribute("SubjectName"),
                CertSha1Thumbprint = (string)element.Attribute("Sha1Thumbprint")
            };
        }
    }
}
