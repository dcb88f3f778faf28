using System;
using System.Linq;

namespace Daltemex.Moxie.Serialization
{
    /// <summary>
    /// Interface to implement for indiviudal converters that are used by <see cref="ISerializerService"/>.
    /// </summary>
    /// <seealso cref="SerializerService"/>
    /// <seealso cref="ISerializerService"/>
    public interface ISerializer
    {
        /// <summary>
        /// The types that can be serialized from.
        /// </summary>
        Type[] SerializationSourceTypes { get; }
        /// <summary>
        /// The types the serializer can serialize to.
        /// </summary>
        Type[] SerializationTargetTypes { get; }
        /// <summary>
        /// If true, serialization requires a non-null context object.
        /// </summary>
        bool SerializationRequiresContext { get; }

        /// <summary>
        /// The types that can be deserialized from.
        /// </summary>
        Type[] DeserializationSourceTypes { get; }
        /// <summary>
        /// The types the serializer can deserialize to.
        /// </summary>
        Type[] DeserializationTargetTypes { get; }
        /// <summary>
        /// If true, deserialization requires a non-null context object.
        /// </summary>
        bool DeserializationRequiresContext { get; }

        /// <summary>
        /// Tries to serialize the object to the target type.
        /// </summary>
        /// <param name="toSerialize">Object to serialize.</param>
        /// <param name="targetType">Type to serialize the object to.</param>
        /// <param name="result">Result of serializing the object.</param>
        /// <param name="errors">Errors that occured. Can be null if there were no errors.</param>
        /// <returns>True if successfully serialized object.</returns>
        bool TrySerialize(object toSerialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService);

        /// <summary>
        /// Tries to deserialize an object.
        /// </summary>
        /// <param name="toDeserialize">Object to deserialize.</param>
        /// <param name="targetType">Type to deserialize the object to.</param>
        /// <param name="result">Result of deserializing the object.</param>
        /// <param name="errors">Errors that occured. Can be null if there were no errors.</param>
        /// <returns>True if successfully deserialized object.</returns>
        bool TryDeserialize(object toDeserialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService);
    }
}
