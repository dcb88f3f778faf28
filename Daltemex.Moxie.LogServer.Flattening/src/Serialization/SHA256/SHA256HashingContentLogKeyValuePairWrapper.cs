/*
 * Holds a pair's name, value and data type together with its hash bytes and hex text, all set once
 * in the constructor. It rejects blank names, the Unknown data type and hash text that is not 64
 * hex digits.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
	public class SHA256HashingContentLogKeyValuePairWrapper
	{
		public string Name { get; private set; }
		public object Value { get; private set; }
		public LogKeyValuePairDataType DataType { get; private set; }
		public string HashText { get; private set; }
		public byte[] Hash { get; private set; }

		public SHA256HashingContentLogKeyValuePairWrapper(string name, object value, LogKeyValuePairDataType dataType, byte[] hash, string hashText)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("Empty or whitespace.", "name");
			}
			if (dataType == LogKeyValuePairDataType.Unknown)
			{
				throw new ArgumentException("Unknown datatype not supported.", "dataType");
			}
			if (hash == null)
			{
				throw new ArgumentNullException("hash");
			}
			if (hashText == null)
			{
				throw new ArgumentNullException("hashText");
			}
			if (string.IsNullOrWhiteSpace(hashText))
			{
				throw new ArgumentException("Empty or whitespace.", "hashText");
			}
			// The check uppercases a copy, so lowercase hex digits pass while HashText keeps the
			// caller's casing.
			if (!Regex.IsMatch(hashText.ToUpper(CultureInfo.InvariantCulture), "^[0-9A-F]+$"))
			{
				throw new ArgumentException("Not a hexidecimal string.", "hash");
			}
			// 64 hex characters encode 32 bytes, the SHA-256 digest size; only the text length is
			// checked here.
			if (hashText.Length != 64)
			{
				throw new ArgumentException("Hexidecimal string is not 32 bytes in length.", "hash");
			}
			Name = name;
			DataType = dataType;
			// Value is stored as given, null included.
			Value = value;
			HashText = hashText;
			Hash = hash;
		}
	}
}
