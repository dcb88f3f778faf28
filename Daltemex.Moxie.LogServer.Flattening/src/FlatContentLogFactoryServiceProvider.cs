/*
 * Bundles the validator, serializer service, hashers and wrapper factories needed to flatten
 * content logs, all built in the constructor around a single SHA256CryptoServiceProvider that
 * every hasher and wrapper factory receives. Disposing the bundle disposes that crypto instance
 * and nulls the service properties, so it must outlive every flattening call that uses it and
 * cannot be reused afterwards. ContentLogValidator is not cleared on dispose. Cleanup runs once;
 * later Dispose calls do nothing.
 */
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.LogServer.Flattening.Hashing;
using Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256;
using Daltemex.Moxie.Serialization;
using System;
using System.Security.Cryptography;

namespace Daltemex.Moxie.LogServer.Flattening
{
    public class FlatContentLogFactoryServiceProvider : IDisposable
    {
        /// <summary>
        /// Owned by this class: created in the constructor, shared with every hasher and wrapper
        /// factory, and disposed only here.
        /// </summary>
        private SHA256CryptoServiceProvider _CryptoServiceProvider;
        private Boolean _IsDisposed;

        public IContentLogValidator ContentLogValidator { get; private set; }
        public ISerializerService SerializerService { get; private set; }
        public ISourceHasher SourceHasher { get; private set; }
        public IDynamicValueCollectionHasher DynamicValueCollectionHasher { get; private set; }
        public IApplicationMetaDataCollectionHasher ApplicationMetadataCollectionHasher { get; private set; }
        public IItemMetaDataCollectionHasher ItemMetadataCollectionHasher { get; private set; }
        public SHA256HashingDynamicValueWrapperFactory DynamicValueWrapperFactory { get; private set; }
        public SHA256HashingApplicationMetaDataWrapperFactory ApplicationMetadataWrapperFactory { get; private set; }
        public SHA256HashingItemMetaDataWrapperFactory ItemMetadataWrapperFactory { get; private set; }


        public FlatContentLogFactoryServiceProvider()
        {
            _CryptoServiceProvider = new SHA256CryptoServiceProvider();

            ContentLogValidator = new Daltemex.Moxie.ContentLogging.ContentLogValidator();
            // The serializer service is given just these two serializers, for a single key-value
            // wrapper and for a collection of them, matching the wrapper collections the
            // flattening code serializes.
            var serializers = new ISerializer[]
            {
                new SHA256HashingContentLogKeyValuePairWrapperXmlSerializer(),
                new SHA256HashingContentLogKeyValuePairWrapperCollectionXmlSerializer(),
            };
            SerializerService = new SerializerService(serializers);
            SourceHasher = new SHA256SourceHasher(_CryptoServiceProvider);
            DynamicValueCollectionHasher = new SHA256DynamicValueCollectionHasher(_CryptoServiceProvider);
            ApplicationMetadataCollectionHasher = new SHA256ApplicationMetaDataCollectionHasher(_CryptoServiceProvider);
            ItemMetadataCollectionHasher = new SHA256ItemMetaDataCollectionHasher(_CryptoServiceProvider);
            DynamicValueWrapperFactory = new SHA256HashingDynamicValueWrapperFactory(_CryptoServiceProvider);
            ApplicationMetadataWrapperFactory = new SHA256HashingApplicationMetaDataWrapperFactory(_CryptoServiceProvider);
            ItemMetadataWrapperFactory = new SHA256HashingItemMetaDataWrapperFactory(_CryptoServiceProvider);
        }


        /// <summary>
        /// Suppresses finalization because managed cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _IsDisposed flag makes repeat calls no-ops; managed members are released only when
        /// disposing is true.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!_IsDisposed)
            {
                if (disposing)
                {
                    // Disposing the shared crypto instance affects every hasher and wrapper
                    // factory built on it, not just this class.
                    _CryptoServiceProvider.Dispose();

                    // After this, code reading these properties gets null, so calls through them
                    // throw NullReferenceException.
                    SerializerService = null;
                    SourceHasher = null;
                    DynamicValueCollectionHasher = null;
                    ApplicationMetadataCollectionHasher = null;
                    ItemMetadataCollectionHasher = null;
                    DynamicValueWrapperFactory = null;
                    ApplicationMetadataWrapperFactory = null;
                    ItemMetadataWrapperFactory = null;
                }

                _IsDisposed = true;
            }
        }
    }
}
