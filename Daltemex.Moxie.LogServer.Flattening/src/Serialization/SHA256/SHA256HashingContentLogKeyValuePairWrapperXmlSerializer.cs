/*
 * Turns one hashed key/value wrapper into XML for the serializer service. OnTrySerializeToXElement
 * checks the input and casts it, then has GetXElement build the element. Any failure comes back as
 * false with error messages. Deserializing is not supported.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.Serialization;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
	/// <summary>
	/// Serialize-only writer for a single wrapper as a KeyValuePair element.
	/// </summary>
	public class SHA256HashingContentLogKeyValuePairWrapperXmlSerializer : XmlSerializer
	{
		public const string HashingContentLogKeyValuePairWrapperRootElementName = "KeyValuePair";

		public override bool SerializationRequiresContext
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The serializer service can route only this exact wrapper type to this serializer for
		/// writing.
		/// </summary>
		public override Type[] SerializationSourceTypes
		{
			get
			{
				return new[] { typeof(SHA256HashingContentLogKeyValuePairWrapper) };
			}
		}

		public override bool DeserializationRequiresContext
		{
			get
			{
				return false;
			}
		}

		public override Type[] DeserializationTargetTypes
		{
			get
			{
				return new Type[0];
			}
		}

		/// <summary>
		/// A null object, a null service or an object of another type each give false with one
		/// error message, before any XML is built.
		/// </summary>
		protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, 
			object context, ISerializerService serializerService)
		{
			if (objectToSerialize == null)
			{
				result = null;
				errors = new[] { "Could not serialize null object." };
				return false;
			}
			if (serializerService == null)
			{
				result = null;
				errors = new[] { "Serializer service cannot be null." };
				return false;
			}
			var hashingContentLogKeyValuePairWrapper = objectToSerialize as SHA256HashingContentLogKeyValuePairWrapper;
			if (hashingContentLogKeyValuePairWrapper == null)
			{
				result = null;
				errors = new[] { string.Format(CultureInfo.InvariantCulture,
					"Could not cast object of type '{0}' to type '{1}'.",
					objectToSerialize.GetType().Name, "SHA256HashingDynamicValueWrapper") };
				return false;
			}
			XElement element = null;
			// Exceptions from building the element, such as from value conversion, are caught and
			// reported as one error, so the caller sees false instead of an exception.
			try
			{
				element = GetXElement(hashingContentLogKeyValuePairWrapper);
			}
			catch (Exception ex)
			{
				result = null;
				var message = string.Format(CultureInfo.InvariantCulture, "Could not create XML for object. {0}", ex.Message);
				errors = new[] { message };
				return false;
			}
			result = element;
			errors = null;
			return true;
		}

		/// <summary>
		/// Always throws whatever the arguments, matching the empty DeserializationTargetTypes.
		/// </summary>
		protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors,
			object context, ISerializerService serializerService)
		{
			var message = string.Format(CultureInfo.InvariantCulture, "Serializer of type '{0}' cannot deserialize.", GetType().Name);
			throw new NotSupportedException(message);
		}

		/// <summary>
		/// The children always come in the order Name, Value, DataType, Hash, and none of their
		/// values are checked here. That is the same layout each collection entry gets when the
		/// collection serializer sends it through the service.
		/// </summary>
		private XElement GetXElement(SHA256HashingContentLogKeyValuePairWrapper kvp)
		{
			// The value is written in the string form given by its DataType, while Hash carries
			// the HashText exactly as stored.
			var valueString = LogKeyValueConverter.ConvertDataTypeToString(kvp.Value, kvp.DataType);

			//<KeyValuePair>
			//	<Name>Item001-01</Name>
			//	<Value>I0001001-01</Value>
			//	<DataType>Text</DataType>
			//	<Hash>BA78162C2BB2DAA402FE5F17FB08F48AF478757DB0D9JC40686D37C5ACB1B465</Hash>
			//</KeyValuePair>
			var element = new XElement(HashingContentLogKeyValuePairWrapperRootElementName,
				new XElement("Name", kvp.Name),
				new XElement("Value", valueString),
				new XElement("DataType", GetDataTypeString(kvp.DataType)),
				new XElement("Hash", kvp.HashText));
			return element;
		}

		//Text entries (single- and multi-line alike in this version of the enum) are written as Text.
		private string GetDataTypeString(LogKeyValuePairDataType dataType)
		{
			if (dataType == LogKeyValuePairDataType.Text)
			{
				return LogKeyValuePairDataType.Text.ToString();
			}
			return dataType.ToString();
		}

	}
}
