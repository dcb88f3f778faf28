/*
 * Adds SHA-256 as the digest step for single dynamic values. The provider passed in is reused for
 * every hash and gives 32-byte results.
 */
using System;
using System.Security.Cryptography;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing.SHA256
{
	public class SHA256DynamicValueHasher : DynamicValueHasher
	{
		private readonly SHA256CryptoServiceProvider _Provider;

		public SHA256DynamicValueHasher(SHA256CryptoServiceProvider provider)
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
