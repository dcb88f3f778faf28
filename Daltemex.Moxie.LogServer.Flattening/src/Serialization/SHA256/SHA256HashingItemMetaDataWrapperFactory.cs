/*
 * Supplies the SHA-256 item metadata hasher that the inherited SHA256HashingMetaDataWrapperFactory
 * gets through GetHasher; each call builds a new hasher over the same provider.
 */
using System;
using System.Security.Cryptography;
using Daltemex.Moxie.ContentLogging.Validation;
using Daltemex.Moxie.LogServer.Flattening.Hashing;
using Daltemex.Moxie.LogServer.Flattening.Hashing.SHA256;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
	public class SHA256HashingItemMetaDataWrapperFactory : SHA256HashingMetaDataWrapperFactory
	{
		private readonly SHA256CryptoServiceProvider _Provider;

		public SHA256HashingItemMetaDataWrapperFactory(SHA256CryptoServiceProvider provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			_Provider = provider;
		}

		/// <summary>
		/// This hasher takes no extra info, so TryComputeHash calls through it must pass null.
		/// </summary>
		protected override ContentLogKeyValuePairHasher GetHasher()
		{
			return new SHA256ItemMetaDataHasher(_Provider);
		}
	}
}
