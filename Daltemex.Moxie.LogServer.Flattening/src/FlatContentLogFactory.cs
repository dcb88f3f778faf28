/*
 * Flattens content logs into FlatContentLog records for tabular storage. TryGetFlatContentLogs
 * checks the input, creates one FlatContentLogFactoryServiceProvider for the whole batch and
 * passes it to TryGetFlatContentLog for each log in order; the first failure ends the batch and
 * discards all earlier results. TryGetFlatContentLog validates a log, hashes its source and
 * dynamic values, serializes the dynamic values to XML and, only when present, hashes and
 * serializes the application and item metadata, then copies everything into a new FlatContentLog.
 * Performance counters receive elapsed ticks and the log count only after a fully successful
 * batch.
 */
using Daltemex.Moxie.LogServer.Flattening.Hashing;
using Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening
{
    /// <summary>
    /// Declares no abstract members itself; TryGetFlatContentLogs is virtual so a subclass may
    /// replace how a batch is processed.
    /// </summary>
    public abstract class FlatContentLogFactory : IFlatContentLogFactory
    {
        /// <summary>
        /// These become the root element names of the three XML strings via RootElementNameContext;
        /// changing one changes the XML text produced for every log flattened afterwards.
        /// </summary>
        public const String DynamicValuesRootElementName = "DynamicValues";
        public const String ApplicationMetadataRootElementName = "ApplicationMetaData";
        public const String ItemMetadataRootElementName = "ItemMetaData";

        /// <summary>
        /// <p>Begins the flattening process after having validated the given <see cref="IContentLog" />.</p>
        /// 
        /// <p>
        ///     Flattening includes:
        ///     <list>
        ///         <item>Hashing the <see cref="IContentLogSource" />.</item>
        ///         <item>Hashing the <see cref="IContentLogKeyValuePairCollection" />.</item>
        ///         <item>Serializing to XML and hashing the <see cref="IContentLogKeyValuePairCollection" />.</item>
        ///         <item>Serializing to XML and hashing the <see cref="IContentLogKeyValuePairCollection" />.</item>
        ///         <item>Serilaizing to XML and hashing the <see cref="IContentLogKeyValuePairCollection" />.</item>
        ///     </list>
        /// </p>
        /// 
        /// <p>       
        /// Builds the <see cref="IFlatContentLog" /> instance.
        /// </p>
        /// </summary>
        public virtual Boolean TryGetFlatContentLogs(IContentLog[] contentLogs, out IFlatContentLog[] flatContentLogs, out String[] errors)
        {
            if (contentLogs == null)
                throw new ArgumentNullException("contentLogs");

            // A null element throws before any work is done, so one null entry rejects the whole
            // batch even when the other logs are valid.
            if (contentLogs.Any(item => item == null))
                throw new ArgumentException("One or more null content log objects in array.", "contentLogs");

            // An empty array returns success without creating a provider or touching the
            // performance counters.
            if (contentLogs.Length == 0)
            {
                flatContentLogs = new IFlatContentLog[0];
                errors = null;
                return true;
            }

            try
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();

                // results[i] always corresponds to contentLogs[i], because each slot is filled at
                // the same index it was read from.
                IFlatContentLog[] results = new IFlatContentLog[contentLogs.Length];

                // The provider and its shared SHA-256 instance live only for this batch; the using
                // block disposes them on the normal path, on the early return below and when an
                // exception escapes.
                using (var provider = new FlatContentLogFactoryServiceProvider())
                {
                    for (int i = 0; i < contentLogs.Length; i++)
                        {
                            IContentLog contentLog = contentLogs[i];

                            IFlatContentLog flatContentLog;
                            String[] flatErrors;
                            if (!TryGetFlatContentLog(contentLog, provider, out flatContentLog, out flatErrors))
                            {
                                // The first error names the failing index and the item's own
                                // errors follow; a failure at index 2 yields "Flattening failed
                                // for IContentLogitem at index '2'." and then that log's messages.
                                String tryGetSingleFlatErrorMessage = String.Format(CultureInfo.InvariantCulture, "Flattening failed for IContentLogitem at index '{0}'.", i);
                                errors = new String[]
                                {
                                    tryGetSingleFlatErrorMessage,
                                }.Concat(flatErrors).ToArray();

                                flatContentLogs = null;
                                return false;
                            }

                            results[i] = flatContentLog;
                        }
                }

                // Reached only when every log flattened, so partial batches never add to the
                // counters.
                stopWatch.Stop();
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.SerialFlatContentLogFactory_TotalTicksToFlattenLogs, stopWatch.Elapsed.Ticks);
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.SerialFlatContentLogFactory_TotalNumberOfContentLogsFlattened, contentLogs.Length);

                flatContentLogs = results;
                errors = null;
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from anywhere in the batch, including InvalidOperationException
                // thrown by the wrapper factories, are reduced to a single message and a false
                // result.
                errors = new String[] { ex.Message };
                flatContentLogs = null;
                return false;
            }
        }

        /// <summary>
        /// Public so a caller holding its own provider can flatten one log; null arguments throw,
        /// while every failing step returns false with a step-specific first message, the
        /// component's errors after it and a null output.
        /// </summary>
        public bool TryGetFlatContentLog(IContentLog contentLog,
                                       FlatContentLogFactoryServiceProvider provider,
                                       out IFlatContentLog flatContentLog,
                                       out String[] errors)
        {
            if (contentLog == null)
                throw new ArgumentNullException("contentLog");

            if (provider == null)
                throw new ArgumentNullException("provider");

            //  VALIDATE contentLog
            String[] validateContentLogErrors = null;
            // Validation comes first so an invalid log is rejected before any hashing or
            // serialization work.
            Boolean validateContentLogResult = provider.ContentLogValidator.IsValid(contentLog, out validateContentLogErrors);
            if (!validateContentLogResult)
            {
                String errorMessage = String.Format(CultureInfo.InvariantCulture, "Validation failed for IContentLog.");
                // Enumerable.Concat throws ArgumentNullException if the error array is null; in a
                // batch that exception is caught by TryGetFlatContentLogs and reported as its
                // message.
                errors = new String[] { errorMessage }.Concat(validateContentLogErrors).ToArray();
                flatContentLog = null;
                return false;
            }

            //  HASH Source            
            Byte[] sourceHash = null;
            String[] sourceHashErrors = null;
            // Source hashing passes null extra information; 32 bytes is the size of a SHA-256
            // digest.
            Boolean sourceHashResult = provider.SourceHasher.TryComputeHash(contentLog.Source, null, 32, out sourceHash, out sourceHashErrors);
            if (!sourceHashResult)
            {
                String message = String.Format(CultureInfo.InvariantCulture, "Failed to compute Source hash for IContentLog item.");
                errors = new String[] { message }.Concat(sourceHashErrors).ToArray();
                flatContentLog = null;
                return false;
            }

            //  HASH Dynamic Values
            Byte[] dynamicValueHash = null;
            String[] dynamicValueHashErrors = null;
            // Unlike the source hash, the dynamic-value hash receives the log type as its extra
            // information argument.
            Boolean dynamicValueHashResult = provider.DynamicValueCollectionHasher.TryComputeHash(contentLog.DynamicValues, contentLog.LogType, 32, out dynamicValueHash, out dynamicValueHashErrors);
            if (!dynamicValueHashResult)
            {
                String message = String.Format(CultureInfo.InvariantCulture, "Failed to compute Dynamic Value hash for IContentLog item.");
                errors = new String[] { message }.Concat(dynamicValueHashErrors).ToArray();
                flatContentLog = null;
                return false;
            }

            // Dynamic values are always hashed and serialized, whereas the metadata sections below
            // are skipped when empty.
            var dynamicValueWrapperCollection = provider.DynamicValueWrapperFactory.GetWrappers(contentLog.DynamicValues, contentLog.LogType);

            String dynamicValueXml = null;
            String[] dynamicValueSerializationErrors = null;
            // Serializes the wrapper collection with the DynamicValues root name; a false result
            // stops the flattening of this log.
            Boolean dynamicValueXmlResult = provider.SerializerService.TrySerializeToXmlString(
                dynamicValueWrapperCollection,
                out dynamicValueXml,
                out dynamicValueSerializationErrors,
                new RootElementNameContext(DynamicValuesRootElementName));

            if (!dynamicValueXmlResult)
            {
                String message = String.Format(CultureInfo.InvariantCulture, "Failed to serialize flat Dynamic Value XML for IContentLog.");
                errors = new String[] { message }.Concat(dynamicValueSerializationErrors).ToArray();
                flatContentLog = null;
                return false;
            }


            //  HASH Application Metadata            
            Byte[] applicationMetaDataHash = null;
            String applicationMetaDataXml = null;
            // Null or empty application metadata leaves both its hash and XML null, which the
            // DataTable factory later stores as DBNull.
            if (contentLog.ApplicationMetadata != null && contentLog.ApplicationMetadata.Count >0)
            {
                String[] applicationMetaDataHashErrors = null;
                // Hashing happens before serialization, so a hash failure returns without building
                // wrappers.
                Boolean applicationMetaDataHashResult = provider.ApplicationMetadataCollectionHasher.TryComputeHash(contentLog.ApplicationMetadata, 32, out applicationMetaDataHash, out applicationMetaDataHashErrors);
                if (!applicationMetaDataHashResult)
                {
                    String message = String.Format(CultureInfo.InvariantCulture, "Failed to compute Application Metadata hash for IContentLog.");
                    errors = new String[] { message }.Concat(applicationMetaDataHashErrors).ToArray();
                    flatContentLog = null;
                    return false;
                }

                //  SERIALIZE Application Metadata to XML
                //  Even though we just generated the hashes above when we serialize them to XML we are going to produce hashes as part of the serialization.
                //  This is because we need to guarantee that the hashes are computed the same way whether or not someone is retrieving the items serialized and 
                //  deserialized or via APIs. This guarantee can only come from the REAL serializer service, not an extension method or a simple implementation
                //  of IHasher.
                var applicationMetaDataWrapperCollection = provider.ApplicationMetadataWrapperFactory.GetWrappers(contentLog.ApplicationMetadata);

                
                // Writes directly into the applicationMetaDataXml declared outside the block, so
                // the XML survives into the FlatContentLog built below.
                String[] applicationMetaDataSerializationErrors = null;
                Boolean applicationMetaDataXmlResult = provider.SerializerService.TrySerializeToXmlString(
                    applicationMetaDataWrapperCollection,
                    out applicationMetaDataXml,
                    out applicationMetaDataSerializationErrors,
                    new RootElementNameContext(ApplicationMetadataRootElementName));

                if (!applicationMetaDataXmlResult)
                {
                    String message = String.Format(CultureInfo.InvariantCulture, "Failed to serialize flat Application Metadata XML for IContentLog.");
                    errors = new String[] { message }.Concat(applicationMetaDataSerializationErrors).ToArray();
                    flatContentLog = null;
                    return false;
                }
            }


            //  HASH Item Metadata
            Byte[] itemMetaDataHash = null;
            String itemMetaDataXml = null;
            // Same rule as application metadata: a null or empty collection leaves item hash and
            // XML null.
            if(contentLog.Metadata != null && contentLog.Metadata.Count >0)
            {
                String[] itemMetaDataHashErrors = null;
                var itemMetaDataHashResult = provider.ItemMetadataCollectionHasher.TryComputeHash(contentLog.Metadata, 32, out itemMetaDataHash, out itemMetaDataHashErrors);
                if (!itemMetaDataHashResult)
                {
                    String message = String.Format(CultureInfo.InvariantCulture, "Failed to compute Item Metadata hash for IContentLog.");
                    errors = new String[] { message }.Concat(itemMetaDataHashErrors).ToArray();
                    flatContentLog = null;
                    return false;
                }


                // Item metadata wrappers come from a separate factory, so their hashes are
                // produced by that factory's own hasher.
                var itemMetadataWrapperCollection = provider.ItemMetadataWrapperFactory.GetWrappers(contentLog.Metadata);

                String[] itemMetaDataSerializationErrors = null;
                // Uses the ItemMetaData root name; the XML lands in itemMetaDataXml declared
                // outside the block.
                Boolean itemMetaDataXmlResult = provider.SerializerService.TrySerializeToXmlString(
                    itemMetadataWrapperCollection,
                    out itemMetaDataXml,
                    out itemMetaDataSerializationErrors,
                    new RootElementNameContext(ItemMetadataRootElementName));


                if (!itemMetaDataXmlResult)
                {
                    String message = String.Format(CultureInfo.InvariantCulture, "Failed to serialize flat Item Metadata XML for IContentLog.");
                    errors = new String[] { message }.Concat(itemMetaDataSerializationErrors).ToArray();
                    flatContentLog = null;
                    return false;
                }
            }


            // Source fields are copied as they are; blank strings are turned into DBNull only
            // later by the DataTable factory.
            flatContentLog = new FlatContentLog()
            {
                Guid = contentLog.Id.Value,
                IncidentDateTime = contentLog.IncidentDateTime.Value,
                LoggedDateTime = contentLog.LoggedDateTime,
                StartDateTime = contentLog.StartDateTime,
                EndDateTime = contentLog.EndDateTime,
                Duration = contentLog.Duration,
                Forest = contentLog.Source.Forest,
                Domain = contentLog.Source.Domain,
                ComputerName = contentLog.Source.ComputerName,
                ApplicationName = contentLog.Source.ApplicationName,
                ApplicationInstanceName = contentLog.Source.ApplicationInstanceName,
                LoggedUserName = contentLog.Source.UserName,
                SourceHash = sourceHash,
                LogType = contentLog.LogType,
                DynamicValueXml = dynamicValueXml,
                DynamicValueHash = dynamicValueHash,
                ApplicationMetaDataXml = applicationMetaDataXml,
                ApplicationMetaDataHash = applicationMetaDataHash,
                ItemMetaDataXml = itemMetaDataXml,
                ItemMetaDataHash = itemMetaDataHash,
            };

            errors = null;
            return true;
        }
    }
}
