/*
 * Adds SHA-256 as the digest step for dynamic value collections. The extra-info prefix and the
 * sorted pairs are hashed into 32 bytes with the provider passed to the constructor.
 */
using System;
using System.Security.Cryptography;
using Daltemex.Moxie.ContentLogging.Validation;
using Daltemex.Moxie.LogServer.Flattening.Hashing;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public class SHA256DynamicValueCollectionHasher : DynamicValueCollectionHasher
	{
		private readonly SHA256CryptoServiceProvider _Provider;

		public SHA256DynamicValueCollectionHasher(SHA256CryptoServiceProvider provider)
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
