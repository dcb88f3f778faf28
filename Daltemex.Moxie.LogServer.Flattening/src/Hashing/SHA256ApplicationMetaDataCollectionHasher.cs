/*
 * Adds SHA-256 as the digest step for application metadata collections. The sorted pair string is
 * hashed into 32 bytes with the provider passed to the constructor, so requiredLength must be 32.
 */
using System;
using System.Security.Cryptography;
using Daltemex.Moxie.ContentLogging.Validation;
using Daltemex.Moxie.LogServer.Flattening.Hashing;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public class SHA256ApplicationMetaDataCollectionHasher : ApplicationMetaDataCollectionHasher
	{
		private readonly SHA256CryptoServiceProvider _Provider;

		public SHA256ApplicationMetaDataCollectionHasher(SHA256CryptoServiceProvider provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			_Provider = provider;
		}

		protected override byte[] OnComputeHash(byte[] value)
		{
			return _Provider.ComputeHash(value);
		}
	}
}
