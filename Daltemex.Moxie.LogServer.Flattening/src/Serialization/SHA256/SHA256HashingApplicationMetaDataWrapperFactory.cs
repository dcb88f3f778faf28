/*
 * Specializes the metadata wrapper factory for application metadata by supplying a
 * SHA256ApplicationMetaDataHasher built on the given crypto instance. The instance is stored, not
 * owned, and each GetHasher call creates a fresh hasher around it.
 */
using Daltemex.Moxie.LogServer.Flattening.Hashing;
using Daltemex.Moxie.LogServer.Flattening.Hashing.SHA256;
using System;
using System.Security.Cryptography;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
    public class SHA256HashingApplicationMetaDataWrapperFactory : SHA256HashingMetaDataWrapperFactory
    {
        private readonly SHA256CryptoServiceProvider _Provider;

        public SHA256HashingApplicationMetaDataWrapperFactory(SHA256CryptoServiceProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            _Provider = provider;
        }

        protected override ContentLogKeyValuePairHasher GetHasher()
        {
            return new SHA256ApplicationMetaDataHasher(_Provider);
        }
    }
}
