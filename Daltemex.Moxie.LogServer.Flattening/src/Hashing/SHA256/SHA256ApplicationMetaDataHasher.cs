/*
 * Adds SHA-256 as the digest step for single application metadata pairs, using a provider given by
 * the caller. With it, TryComputeHash succeeds only when requiredLength is 32.
 */
using System;
using System.Security.Cryptography;
using Daltemex.Moxie.LogServer.Flattening.Hashing.SHA256;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing.SHA256
{
	public class SHA256ApplicationMetaDataHasher : ApplicationMetaDataHasher
	{
		private readonly SHA256CryptoServiceProvider _Provider;

		public SHA256ApplicationMetaDataHasher(SHA256CryptoServiceProvider provider)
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
