/*
 * Adapts the Serializer pipeline to byte arrays. Calls first pass the base class checks, then the
 * sealed overrides here convert between objects and byte[] through two abstract hooks that a
 * derived class supplies. Serializing calls OnTrySerializeToByteArray and returns the bytes only
 * when byte[] is the requested target. Deserializing accepts only an exact byte[] and hands it to
 * OnTryDeserializeFromByteArray. Derived classes declare the serialization source types and the
 * deserialization target types.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.Serialization
{
    [ExcludeFromCodeCoverage]
    public abstract class BinarySerializer : Serializer
    {
        public override Type[] SerializationTargetTypes
        {
            get { return new[] { typeof(byte[]) }; }
        }
        public override Type[] DeserializationSourceTypes
        {
            get { return new[] { typeof(byte[]) }; }
        }

        /// <summary>
        /// Derived classes turn the object into bytes here; a false return makes OnTrySerialize
        /// report failure.
        /// </summary>
        protected abstract bool OnTrySerializeToByteArray(object objectToSerialize, out byte[] binary, string[] outErrors, Object context, ISerializerService serializerService);

        protected sealed override bool OnTrySerialize(object objectToSerialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (objectToSerialize == null)
            {
                result = null;
                errors = new[] { "objectToSerialize cannot be null." };
                return false;
            }

            if (targetType == null)
            {
                result = null;
                errors = new[] { "targetType cannot be null." };
                return false;
            }

            byte[] binary = null;
            string[] internalErrors = null;

            var successToBinary = OnTrySerializeToByteArray(objectToSerialize, out binary, internalErrors, context, serializerService);

            // Normalizing to an empty array lets the Concat calls below run without further null
            // checks.
            if (internalErrors == null)
            {
                internalErrors = new string[0];
            }
            if (!successToBinary)
            {
                // Convert to bytes failed. Return failure.
                result = null;
                // The hook's errors come first, followed by the generic byte-array failure
                // message.
                errors = internalErrors.Concat(new[] { "Could not serialize object to byte array." }).ToArray();
                return false;
            }

            // Only byte[] yields a result; the else branch is reached only when the base class
            // target-type check lets some other type through.
            if (targetType == typeof(Byte[]))
            {
                result = binary;
                errors = internalErrors;
                return true;
            }
            else
            {
                result = null;
                var targetTypeError = string.Format(CultureInfo.InvariantCulture, "Could not convert byte array to target type '{0}'.", targetType.Name);
                errors = internalErrors.Concat(new[] { targetTypeError }).ToArray();
                return false;
            }
        }

        protected abstract bool OnTryDeserializeFromByteArray(byte[] binary, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService);

        protected sealed override bool OnTryDeserialize(object objectToDeserialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            if (objectToDeserialize == null)
            {
                result = null;
                errors = new[] { "objectToDeserialize cannot be null." };
                return false;
            }

            byte[] binary = null;

            // This is an exact type comparison, so only a plain byte[] instance gets through to
            // the hook.
            if (objectToDeserialize.GetType() == typeof(byte[]))
            {
                binary = (byte[])objectToDeserialize;
            }
            else
            {
                result = null;
                var error = string.Format(CultureInfo.InvariantCulture, "Could not deserialize from object of type '{0}'.", objectToDeserialize.GetType().Name);
                errors = new[] { error };
                return false;
            }

            // The hook's result and errors are returned unchanged, so its own null checks and
            // messages apply.
            return OnTryDeserializeFromByteArray(binary, targetType, out result, out errors, context, serializerService);
        }
    }
}
