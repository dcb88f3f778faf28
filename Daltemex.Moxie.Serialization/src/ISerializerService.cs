namespace Daltemex.Moxie.Serialization
{
    /// <summary>
    /// Both methods report failure through the return value and errors instead of throwing. The
    /// context is passed through unchanged by the extension helpers and is null from the overloads
    /// that omit it.
    /// </summary>
    public interface ISerializerService
    {
        /// <summary>
        /// Serializes a reference of a non-XML object to a valid XML representation
        /// </summary>
        /// <param name="toSerialize">
        /// The object to serialize to XML
        /// </param>
        /// <param name="targetType">
        /// The type of representation the serializer should prefer or use for the serialization result. 
        /// </param>
        /// <param name="result">
        /// The result of serialization. Implentations will output to XML representation where possible,
        /// or the target type where the targetType matches or is assignable to, in that order.
        /// </param>
        /// <param name="errors">
        /// Any errors resulting from serialization.
        /// </param>
        /// <returns>
        /// True if serialization was sucessful. Otherwise, false. Reasons for failure should include an entry in the errors
        /// parameter of the signature.
        /// </returns>
        bool TrySerialize(
            object toSerialize,
            System.Type targetType, 
            out object result,
            out string[] errors,
			object context
            );

        /// <summary>
        /// Deserializes an XML representation to an instance (of reference) to an object.
        /// </summary>
        /// <param name="toDeserialize">
        /// The XML representation of the object to be deserialized
        /// </param>
        /// <param name="targetType">
        /// The type of the object to be deserialized
        /// </param>
        /// <param name="result">
        /// The deserialized object
        /// </param>
        /// <param name="errors">
        /// Any errors resulting from deserialization.
        /// </param>
        /// <returns>
        /// True if deserialization was sucessful. Otherwise, false. Reasons for failure should include an entry in the errors
        /// parameter of the signature.
        /// </returns>
        bool TryDeserialize(
            object toDeserialize,
            System.Type targetType,
            out object result,
            out string[] errors,
			object context
            );
    }
}
