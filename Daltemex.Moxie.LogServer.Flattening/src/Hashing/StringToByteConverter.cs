using System.Text;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Used to convert strings to bytes in a way compatible with the hashing operation.
	/// </summary>
	public class StringToByteConverter
	{
		/// <summary>
		/// Null maps to null and empty to an empty array, so callers can tell the two apart.
		/// </summary>
		public byte[] ComputeBytes(string text)
		{
			if (text == null) // Null String
			{
				return null;
			}
			if (text.Length == 0) // Empty String
			{
				return new byte[0];
			}

			// UTF-16 little-endian, two bytes per char, so "ab" becomes four bytes; hashes depend
			// on this encoding.
			return Encoding.Unicode.GetBytes(text);
		}

		public string ComputeString(byte[] value)
		{
			if (value == null) // Null Bytes
			{
				return null;
			}
			if (value.Length == 0) // Empty Bytes
			{
				return string.Empty;
			}

			return Encoding.Unicode.GetString(value);
		}
	}
}
