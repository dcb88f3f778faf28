namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Defines an interface for hashing objects.
	/// </summary>
	/// <typeparam name="T">
	/// The type of object to be hashed.
	/// </typeparam>
	public interface IHasher<T>
	{
		/// <summary>
		/// Attempts to compute a hash for the <paramref name="obj"/> parameter. If successful the method will return
		/// <b>true</b>, the <paramref name="result"/> parameter will contain the successfully computed hash and
		/// <paramref name="errors"/> will be null.
		/// </summary>
		/// <param name="obj">An <typeparamref name="T"/> object for which to compute the hash.</param>
		/// <param name="extraInfoToHash">Additional information used to compute the hash.</param>
		/// <param name="requiredLength">The required length of the hash. -1 will compute the hash and result in its
		/// standard size. Values larger than -1 will compute the hash and then append zeros until the hash is the
		/// <paramref name="requiredLength"/>.</param>
		/// <param name="result">When the return value is <b>true</b> this will be the resulting hash. When the
		/// return value is <b>false</b> this will be set to <b>null</b>.</param>
		/// <param name="errors">When the return value is <b>true</b> this will be <b>null</b>. When the return
		/// value is <b>false</b> this will describe the errors that occurred.</param>
		/// <returns>Returns <b>true</b> if all performed checks succeeded, and <b>false</b> otherwise.</returns>
		bool TryComputeHash(T obj, string extraInfoToHash, long requiredLength, out byte[] result, out string[] errors);
	}
}
