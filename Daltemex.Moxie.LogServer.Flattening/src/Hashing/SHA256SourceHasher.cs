/*
 * Supplies the byte-level hashing step for source hashing by handing the string bytes to a SHA-256
 * provider, while SourceHasher decides what text gets hashed.
 */
using System;
using System.Security.Cryptography;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <see cref="SourceHasher"/>
	public class SHA256SourceHasher : SourceHasher
	{
		#region Public Interface

		public SHA256SourceHasher(SHA256CryptoServiceProvider provider)
		{
			// The null check here means OnComputeHash can use the provider without checking it
			// again.
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}

			_Provider = provider;
		}

		#endregion

		#region Private Data Members

		private readonly SHA256CryptoServiceProvider _Provider;

		#endregion

		#region Protected Implementation

		protected override byte[] OnComputeHash(byte[] value)
		{
			// SHA-256 always yields 32 bytes, whatever the input length.
			return _Provider.ComputeHash(value);
		}

		#endregion
	}
}
