using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.Serialization
{
    /// <summary>
    /// Implementation of <see cref="ISerializerService"/>.
    /// </summary>
    public class SerializerService : ISerializerService
    {
        #region Variables/Properties
        /// <summary>
        /// Registration order is the order in which TrySerialize and TryDeserialize try the
        /// serializers, so the first match that succeeds wins.
        /// </summary>
        readonly List<ISerializer> _Serializers = new List<ISerializer>();

        public ISerializer[] RegisteredSerializers
        {
            // Returns a copy, so callers cannot change the registry through this array.
            get { return _Serializers.ToArray(); }
        }
        #endregion

        #region SerializationSetup
        /// <summary>
        /// Registers a serializer.
        /// </summary>
        /// <param name="serializer">Serializer that will be added to the <see cref="SerializerService"/>.</param>
        public void RegisterSerializer(ISerializer serializer)
        {
            // Validate parameter.
            if (serializer == null) { throw new ArgumentNullException("serializer"); }
            // Contains uses Equals, so a serializer that compares equal to one already registered
            // is refused as a duplicate.
            if (this._Serializers.Contains(serializer)) { throw new ArgumentException("The serializer already exists in the serializer service."); }

            // Ok to add the serializer.
            this._Serializers.Add(serializer);
        }

        /// <summary>
        /// Unregisters a serializer.
        /// </summary>
        /// <param name="serializer">Serializer that will be removed from the <see cref="SerializerService"/>.</param>
        public bool UnregisterSerializer(ISerializer serializer)
        {
            // Returns false when the serializer was not registered and throws no error.
            return _Serializers.Remove(serializer);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SerializerService()
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serializers">Array of <see cref="ISerializer"/>s that will be registered with the <see cref="SerializerService"/>.</param>
        public SerializerService(ISerializer[] serializers)
        {
            // Distinct drops duplicates in the array so that RegisterSerializer does not throw. A
            // null entry still throws ArgumentNullException.
            if (serializers == null) { throw new ArgumentNullException("serializers"); }

            // Register serializers.
            foreach (ISerializer serializer in serializers.Distinct())
            {
                this.RegisterSerializer(serializer);
            }
        }
        #endregion

        #region Method ISerializer.TrySerialize
        /// <summary>
        /// Tries to serialize the object to the target type.
        /// </summary>
        /// <param name="toSerialize">Object to serialize.</param>
        /// <param name="targetType">Type to serialize the object to.</param>
        /// <param name="result">Result of serializing the object.</param>
        /// <param name="errors">List of errors encountered serializing the object. Can be null.</param>
        /// <param name="context">Serialization context.</param>
        /// <returns>True if successfully serialized object.</returns>
        public bool TrySerialize(object toSerialize, Type targetType, out object result, out string[] errors, Object context)
        {
            if (toSerialize == null)
            {
                result = null;
                errors = new[] { "Cannot serialize a null object" };
                return false;
            }
            else if (targetType == null)
            {
                result = null;
                errors = new[] { "Cannot serialize a when the target type is null." };
                return false;
            }

            // Collects failures from every matching serializer. They are returned only if none
            // succeeds, and a success throws them away.
            List<string> localErrors = new List<string>();

            // This loops over the live list, so registering or unregistering from inside a
            // serializer call makes the enumeration throw.
            foreach (var serializer in this._Serializers)
            {
                // Check for source/target type.
                if ((serializer.SerializationSourceTypes.Contains(toSerialize.GetType())) && (serializer.SerializationTargetTypes.Contains(targetType)))
                {
                    // Try to serialize.
                    object internalResult = null;
                    string[] internalErrors = null;
                    bool success = false;
                    string exceptionError = null;
                    try
                    {
                        // Passes this service so a serializer can hand nested objects back to the
                        // registry. An exception is recorded and the loop goes on to the next
                        // serializer.
                        success = serializer.TrySerialize(toSerialize, targetType, out internalResult, out internalErrors, context, this);
                    }
                    catch (System.Exception ex)
                    {
                        success = false;
                        exceptionError = "Exception occured while attempting to serialize. " + ex.Message;
                    }
                    if (success)
                    {
                        result = internalResult;
                        // On success errors is always null, even when the serializer reported
                        // warnings.
                        errors = null;
                        return true;
                    }
                    else
                    {
                        // Serialization failed.
                        string error = string.Format(CultureInfo.InvariantCulture, "Failed to serialize using '{0}'.", serializer.GetType().Name);
                        localErrors.Add(error);
                        if (!string.IsNullOrWhiteSpace(exceptionError))
                        {
                            localErrors.Add(exceptionError);
                        }
                        if (internalErrors != null && internalErrors.Length > 0)
                        {
                            localErrors.AddRange(internalErrors);
                        }
                    }
                }
            }

            // No serializers could serialize this type.
            string overallError = string.Format(CultureInfo.InvariantCulture, "No ISerializer objects were able to serialize the type '{0}'.", toSerialize.GetType().Name);
            // The summary goes first. When nothing matched the types, it is the only entry in the
            // array.
            localErrors.Insert(0, overallError);
            result = null;
            errors = localErrors.ToArray();
            return false;
        }
        #endregion

        #region Method ISerializer.TryDeserialize
        /// <summary>
        /// Tries to deserialize an object.
        /// </summary>
        /// <param name="toDeserialize">Object to deserialize.</param>
        /// <param name="targetType">Type to deserialize the object to.</param>
        /// <param name="result">Result of deserializing the object.</param>
        /// <param name="errors">List of errors encountered deserializing the object. Can be null.</param>
        /// <param name="context">Deserialization context.</param>
        /// <returns>True if successfully deserialized object.</returns>
        public bool TryDeserialize(object toDeserialize, Type targetType, out object result, out string[] errors, Object context)
        {
            if (toDeserialize == null)
            {
                result = null;
                errors = new[] { "Cannot deserialize a null object" };
                return false;
            }
            else if (targetType == null)
            {
                result = null;
                errors = new[] { "Cannot deserialize a when the target type is null." };
                return false;
            }

            List<string> localErrors = new List<string>();

            // Same first-success-wins order as serialization, with every failure collected the
            // same way.
            foreach (var serializer in this._Serializers)
            {
                // Check for source/target type.
                if ((serializer.DeserializationSourceTypes.Contains(toDeserialize.GetType())) && (serializer.DeserializationTargetTypes.Contains(targetType)))
                {
                    // Try to deserialize.
                    object internalResult = null;
                    string[] internalErrors = null;
                    bool success = false;
                    string exceptionError = null;
                    try
                    {
                        // An exception from one deserializer is turned into an error so the
                        // remaining ones still get a try.
                        success = serializer.TryDeserialize(toDeserialize, targetType, out internalResult, out internalErrors, context, this);
                    }
                    catch (System.Exception ex)
                    {
                        success = false;
                        exceptionError = "Exception occured while attempting to deserialize. " + ex.Message;
                    }
                    if (success)
                    {
                        result = internalResult;
                        errors = null;
                        return true;
                    }
                    else
                    {
                        // Deserialization failed.
                        string error = string.Format(CultureInfo.InvariantCulture, "Failed to deserialize using '{0}'.", serializer.GetType().Name);
                        localErrors.Add(error);
                        if (!string.IsNullOrWhiteSpace(exceptionError))
                        {
                            localErrors.Add(exceptionError);
                        }
                        if (internalErrors != null && internalErrors.Length > 0)
                        {
                            localErrors.AddRange(internalErrors);
                        }
                    }
                }
            }

            // No serializers could deserialize this type.
            string overallError = string.Format(CultureInfo.InvariantCulture, "No ISerializer objects were able to deserialize the type '{0}'.", toDeserialize.GetType().Name);
            // The summary error is put at the front, ahead of the errors from each serializer.
            localErrors.Insert(0, overallError);
            result = null;
            errors = localErrors.ToArray();
            return false;
        }
        #endregion
    }
}
