/*
 * Turns bytes into uppercase hexadecimal text, two digits per byte; for example, {0x0A, 0xFF}
 * becomes "0AFF".
 */
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization
{
	public class HexStringConverter
	{
		public string GetHexString(byte[] value)
		{
			if (value == null)
			{
				// Null maps to null and an empty array to an empty string, so callers can tell the
				// two apart.
				return null;
			}
			if (value.Length == 0)
			{
				return string.Empty;
			}
			var binaryBytes = value.Select((b) =>
			{
				return b.ToString("X2", CultureInfo.InvariantCulture);
			}).ToArray();
			return string.Concat(binaryBytes);
		}
	}
}
