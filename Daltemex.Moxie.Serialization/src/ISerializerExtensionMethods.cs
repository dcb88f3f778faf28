/*
 * Adds shorter TrySerialize and TryDeserialize overloads to any ISerializer. They forward to the
 * six-argument interface methods, passing null for whichever of context and serializer service is
 * omitted. A serializer whose RequiresContext flag is true fails through the four-argument
 * overloads when it is a Serializer, because its context check rejects the null.
 */
using System;

namespace Daltemex.Moxie.Serialization
{
    /// <summary>
    /// Extensions to <see cref="ISerializer"/>.
    /// </summary>
    public static class ISerializerExtensionMethods
    {
        public static bool TrySerialize(this ISerializer serializer, object toSerialize, Type targetType, out object result, out string[] errors)
        {
            return serializer.TrySerialize(toSerialize, targetType, out result, out errors, null, null);
        }

        /// <summary>
        /// The serializer service passed on is null, so a serializer that calls back into the
        /// service must handle its absence.
        /// </summary>
        public static bool TrySerialize(this ISerializer serializer, object toSerialize, Type targetType, out object result, out string[] errors, object context)
        {
            return serializer.TrySerialize(toSerialize, targetType, out result, out errors, context, null);
        }

        public static bool TryDeserialize(this ISerializer serializer, object toDeserialize, Type targetType, out object result, out string[] errors)
        {
            return serializer.TryDeserialize(toDeserialize, targetType, out result, out errors, null, null);
        }

        public static bool TryDeserialize(this ISerializer serializer, object toDeserialize, Type targetType, out object result, out string[] errors, object context)
        {
            return serializer.TryDeserialize(toDeserialize, targetType, out result, out errors, context, null);
        }
    }
}
