/*
 * Implements ISerializerService as a stub in which both operations ignore their arguments and
 * always fail with a null result and one fixed message. Through the generic extension methods, the
 * null result also adds the type error.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.Serialization
{
    public class NullSerializerService : ISerializerService
    {
        public bool TrySerialize(object toSerialize, System.Type targetType, out object result, out string[] errors, object context)
        {

            result = null;
            errors = new string[] { "SerializerService is a stub." };
            return false;
        }

        public bool TryDeserialize(object toDeserialize, System.Type targetType, out object result, out string[] errors, object context)
        {

            result = null;
            errors = new string[] { "SerializerService is a stub." };
            return false; 
        }

    }
}
