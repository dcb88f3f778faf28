/*
 * Translates a client certificate choice between the string stored in a settings data item and the
 * ClientCertificateViewModel shown in the UI. Loading reads the data item's string, parses it into
 * a CertificateRecord through CertificateRecordSerializer, and copies the record's fields into a
 * view model. Persisting runs the reverse path: view model to record to XML string, written back
 * into the same data item. The store type travels as the enum name text. Missing input and parse
 * or save errors are traced and end as a null result or a skipped write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using Daltemex.Common.Backbone.X509Certificates;
using System.Globalization;

namespace Daltemex.SystemManager.DataPipeSetting
{
    internal static class ClientCertificateRepository
    {
        /// <summary>
        /// Maps the exact, case-sensitive text of each store type to its enum value and is used
        /// only by GetSupportedCertStoreTypesLocalized. Unlike GetRecord's ignore-case parse, a key
        /// such as "currentuser" finds nothing here.
        /// </summary>
        static Dictionary<string, SupportedCertStoreType> _SupportedCertStoreTypes =
        new Dictionary<string, SupportedCertStoreType>() 
            { 
                { "CurrentUser", SupportedCertStoreType.CurrentUser }, 
                { "LocalMachine", SupportedCertStoreType.LocalMachine }, 
            };

        /// <summary>
        /// Entry point for loading from settings. A missing settings object, data item or value
        /// ends with a traced error and null.
        /// </summary>
        public static ClientCertificateViewModel GetClientCertificateFromStorage(DataPipeSettings settings)
        {
            if (settings == null)
            {
                Trace.TraceError("Null Settings");
                return null;
            }
            if (settings.DataItemClientCertificate == null)
            {
                Trace.TraceError("Null DataItemClientCertificate");
                return null;
            }

            // A Value that is not a string counts as missing, because the as-cast yields null.
            string rawConfigValue = settings.DataItemClientCertificate.Value as string;

            if (rawConfigValue == null)
            {
                Trace.TraceError("Null rawConfigValue for  client certificate");
                return null;
            }

            return GetClientCertificateFromStorage(rawConfigValue);
        }

        /// <summary>
        /// Parses the stored text into a record and converts it. Any exception from parsing or
        /// conversion is traced together with the raw text and the method returns null, so callers
        /// only need a null check.
        /// </summary>
        public static ClientCertificateViewModel GetClientCertificateFromStorage(string rawConfigValue)
        {
            if (rawConfigValue == null)
            {
                Trace.TraceError("Null rawConfigValue for  client certificate");
                return null;
            }

            try
            {
                CertificateRecord record = CertificateRecordSerializer.GetRecord(rawConfigValue);
                return GetVM(record);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error parsing client certificate rawConfigValue {0} {1}", ex, rawConfigValue);
            }
            return null;
        }

        /// <summary>
        /// Writes the settings' current view model back into the certificate data item as
        /// serialized XML. A null settings object, data item or view model skips the write. An
        /// exception during conversion or serialization is traced and leaves Value as it was,
        /// because the assignment comes last.
        /// </summary>
        public static void PersistClientCertificate(DataPipeSettings settings)
        {
            if (settings == null)
            {
                return;
            }
            try
            {
                if (settings.DataItemClientCertificate == null)
                {
                    Trace.TraceError("PersistClientCertificateInStorage certificate data item is nulll");
                    return;
                }
                ClientCertificateViewModel viewModel = settings.ClientCertificateVM;
                if(viewModel == null)
                {
                    return;
                }

                CertificateRecord record = GetRecord(viewModel);
                string value = CertificateRecordSerializer.GetXmlString(record);
                settings.DataItemClientCertificate.Value = value;
                DataManagerTraceSources.DataManagerTraceSource.TraceInformation("PersistClientCertificateInStorage {0} {1}", settings.DataPipeDeployment, settings.DataItemClientCertificate.Value, value);
            }
            catch (Exception exc)
            {
                Trace.TraceError("Error saving client certificate {0}", exc);
            }
        }

        /// <summary>
        /// StoreType must name a SupportedCertStoreType member, matched ignoring case, so
        /// "localmachine" gives LocalMachine. Unknown or null text is traced and yields null.
        /// </summary>
        public static CertificateRecord GetRecord(ClientCertificateViewModel viewModel)
        {
            if (viewModel == null)
            {
                return null;
            }

            SupportedCertStoreType storeType = SupportedCertStoreType.LocalMachine;
            if (Enum.TryParse<SupportedCertStoreType>(viewModel.StoreType, ignoreCase: true, result: out storeType) == false)
            {
                Trace.TraceError("Invalid storage type {0}", viewModel.StoreType);
                return null;
            }
            CertificateRecord record = new CertificateRecord()
            {
                StoreType = storeType,
                StoreName = viewModel.StoreName,
                CertSubjectName = viewModel.SubjectName,
                CertSha1Thumbprint = viewModel.Sha1Thumbprint
            };
            return record;
        }

        /// <summary>
        /// Inverse of GetRecord. The enum is written back as its name, so a later GetRecord can
        /// parse it again.
        /// </summary>
        public static ClientCertificateViewModel GetVM(CertificateRecord record)
        {
            if (record == null)
            {
                return null;
            }
            ClientCertificateViewModel viewModel = new ClientCertificateViewModel()
            {
                StoreType = GetSupportedCertStoreTypeString(record.StoreType),
                StoreName = record.StoreName,
                SubjectName = record.CertSubjectName,
                Sha1Thumbprint = record.CertSha1Thumbprint
            };
            return viewModel;
        }

        public static string GetSupportedCertStoreTypeString(SupportedCertStoreType storeType)
        {
            return storeType.ToString("G");
        }

        /// <summary>
        /// A store type other than the two known members yields the empty string.
        /// </summary>
        public static string GetStringForStoreType(SupportedCertStoreType storeType, CultureInfo culture)
        {
            string result = string.Empty;
            if (storeType == SupportedCertStoreType.CurrentUser)
            {
                result = Properties.Resources.ResourceManager.GetString("SupportedCertStoreType_CurrentUser", culture);
            }
            else if (storeType == SupportedCertStoreType.LocalMachine)
            {
                result = Properties.Resources.ResourceManager.GetString("SupportedCertStoreType_LocalMachine", culture);
            }
            return result;
        }

        /// <summary>
        /// Returns null for null, empty or unrecognized text. For example, "LocalMachine" looks up
        /// SupportedCertStoreType_LocalMachine in the requested culture.
        /// </summary>
        public static string GetSupportedCertStoreTypesLocalized(string rawVersion, CultureInfo culture)
        {
            string result = null;
            SupportedCertStoreType storeType;
            if (!string.IsNullOrEmpty(rawVersion) && _SupportedCertStoreTypes.TryGetValue(rawVersion, out storeType))
            {
                result = GetStringForStoreType(storeType, culture);
            }
            return result;
        }
    }
}
