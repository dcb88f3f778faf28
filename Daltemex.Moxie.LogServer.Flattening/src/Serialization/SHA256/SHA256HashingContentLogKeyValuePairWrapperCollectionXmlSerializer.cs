/*
 * Serializes a collection of hashed pair wrappers into one XML element, one child per wrapper;
 * deserializing always throws NotSupportedException. OnTrySerializeToXElement checks the input and
 * its type. GetXElement then builds the root and passes each item back to the serializer service,
 * so that service must be able to serialize the wrapper type. Any exception while building,
 * including a failed item, becomes a false result carrying the exception message.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
	public class SHA256HashingContentLogKeyValuePairWrapperCollectionXmlSerializer : XmlSerializer
	{
		/// <summary>
		/// Default root name; a RootElementNameContext passed as context replaces it.
		/// </summary>
		public const string HashingContentLogKeyValuePairWrapperCollectionRootElementName = "KeyValuePairCollection";

		/// <summary>
		/// No context is needed, though an optional one can rename the root element.
		/// </summary>
		public override bool SerializationRequiresContext
		{
			get
			{
				return false;
			}
		}

		public override Type[] SerializationSourceTypes
		{
			get
			{
				return new[] { typeof(SHA256HashingContentLogKeyValuePairWrapperCollection) };
			}
		}

		public override bool DeserializationRequiresContext
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// An empty list, matching OnTryDeserializeFromXElement, which always throws.
		/// </summary>
		public override Type[] DeserializationTargetTypes
		{
			get
			{
				return new Type[0];
			}
		}

		protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, 
			object context, ISerializerService serializerService)
		{
			// Bad inputs are reported through errors and a false result rather than by throwing.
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
			var hashingContentLogKeyValuePairWrapperCollection = objectToSerialize as SHA256HashingContentLogKeyValuePairWrapperCollection;
			if (hashingContentLogKeyValuePairWrapperCollection == null)
			{
				result = null;
				errors = new[] { string.Format(CultureInfo.InvariantCulture,
					"Could not cast object of type '{0}' to type '{1}'.",
					objectToSerialize.GetType().Name, "SHA256HashingContentLogKeyValuePairWrapperCollection") };
				return false;
			}
			XElement element = null;
			try
			{
				// GetXElement throws on the first item that fails, so no partial element is ever
				// returned.
				element = GetXElement(hashingContentLogKeyValuePairWrapperCollection, context, serializerService);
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

		protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors,
			object context, ISerializerService serializerService)
		{
			var message = string.Format(CultureInfo.InvariantCulture, "Serializer of type '{0}' cannot deserialize.", GetType().Name);
			throw new NotSupportedException(message);
		}

		private XElement GetXElement(SHA256HashingContentLogKeyValuePairWrapperCollection collection, object context,
			ISerializerService serializerService)
		{
			//<KeyValuePairCollection>
			//		<KeyValuePair>
			//			<Name>Item001-01</Name>
			//			<Value>I0001001-01</Value>
			//			<DataType>SingleLineTextType</DataType>
			//			<Hash>BA78162C2BB2DAA402FE5F17FB08F48AF478757DB0D9JC40686D37C5ACB1B465</Hash>
			//		</KeyValuePair>
			//</KeyValuePairCollection>
			var element = GetRootElement(HashingContentLogKeyValuePairWrapperCollectionRootElementName);
			// Any other context type, or null, keeps the default root name.
			var rootElementNameContext = context as RootElementNameContext;
			if (rootElementNameContext != null)
			{
				element.Name = rootElementNameContext.RootElementName;
			}
			// Child elements follow the collection's order.
			foreach (var kvp in collection)
			{
				XElement subElement = null;
				string[] subErrors = null;
				var success = serializerService.TrySerializeToXElement(kvp, out subElement, out subErrors);
				if (success)
				{
					element.Add(subElement);
					continue;
				}

				var errorString = string.Empty;
				if (subErrors != null && subErrors.Length > 0)
				{
					// Item errors are joined with CRLF; with none, the message ends after its
					// first line.
					errorString = string.Join("\r\n", subErrors);
				}

				var errorToThrow = string.Format(CultureInfo.InvariantCulture,
					"Failed to serialize IContentLogKeyValuePair object.\r\n{0}", errorString);
				// Stops the whole collection; the catch in OnTrySerializeToXElement turns this
				// into a false result.
				throw new InvalidOperationException(errorToThrow);
			}
			return element;
		}
	}
}
