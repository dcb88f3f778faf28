/*
 * Base for all serializers. The public TrySerialize and TryDeserialize check in a fixed order:
 * null input, null target type, missing required context, unsupported source type, unsupported
 * target type. The first failure returns false with a single error, and only input that passes
 * every check reaches the abstract OnTrySerialize or OnTryDeserialize hook. Each check is a
 * virtual method that reads the abstract type arrays and context flags, so a subclass can change
 * the checks without touching the pipeline. Static helpers give DateTime and TimeSpan a
 * culture-independent text form that round-trips.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Daltemex.Moxie.Serialization
{
    /// <summary>
    /// Base class that implements most of the functionality in <see cref="ISerializer"/>.
    /// </summary>
    public abstract class Serializer : ISerializer
    {
        /// <summary>
        /// The custom format has no sign, so ToString and TryParse handle the minus sign
        /// themselves; one day, two hours, three minutes and four seconds formats as
        /// "1.02:03:04.0000000".
        /// </summary>
        public const string TimeSpanFormat = @"d\.hh\:mm\:ss\.fffffff";

        #region ISerializer
        /// <summary>
        /// Implements the serialization logic.
        /// </summary>
        protected abstract bool OnTrySerialize(object objectToSerialize, Type targetType, out object result, out string[] errors, Object context, ISerializerService serializerService);

        /// <summary>
        /// Implements the deserialization logic.
        /// </summary>
        protected abstract bool OnTryDeserialize(object objectToDeserialize, Type targetType, out object result, out string[] errors, Object context, ISerializerService serializerService);

        public abstract Type[] SerializationSourceTypes { get; }
        public abstract Type[] SerializationTargetTypes { get; }
        public abstract bool SerializationRequiresContext { get; }
        public abstract Type[] DeserializationSourceTypes { get; }
        public abstract Type[] DeserializationTargetTypes { get; }
        public abstract bool DeserializationRequiresContext { get; }

        /// <summary>
        /// Validation runs before OnTrySerialize, so the hook can rely on non-null input, a
        /// supported source type and a supported target type.
        /// </summary>
        public bool TrySerialize(object toSerialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            string validationError;

            if (toSerialize == null)
            {
                result = null;
                errors = new[] { "Cannot serialize a null object."};
                return false;
            }
            if (targetType == null)
            {
                result = null;
                errors = new[] { "Cannot serialize because target type is null." };
                return false;
            }
            // This check runs before the type checks, so a missing required context is reported
            // even when the types are also unsupported.
            if (!IsSerializationContextValid(context))
            {
                result = null;
                errors = new[] { "Serialization requires a context but the context was null." };
                return false;
            }
            if (!IsSerializationSourceTypeValid(toSerialize))
            {
                result = null;
                validationError = string.Format(CultureInfo.InvariantCulture, "Serializer doesn't support serialization from source type '{0}'.", toSerialize.GetType().Name);
                errors = new[] { validationError };
                return false;
            }

            if (!IsSerializationTargetTypeValid(targetType))
            {
                result = null;
                validationError = string.Format(CultureInfo.InvariantCulture, "Serializer doesn't support serialization to target type '{0}'.", targetType.Name);
                errors = new[] { validationError };
                return false;
            }

            // The hook's return value, result and errors are passed through unchanged.
            return OnTrySerialize(toSerialize, targetType, out result, out errors, context, serializerService);
        }

        protected virtual bool IsSerializationContextValid(Object context)
        {
            // The check fails only when a context is required and none was given.
            return (!SerializationRequiresContext || context != null);
        }

        protected virtual bool IsSerializationSourceTypeValid(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }


            // This is an exact runtime-type match, so an instance of a subclass of a listed type
            // is rejected unless the subclass is listed too.
            return SerializationSourceTypes.Contains(obj.GetType());
        }

        protected virtual bool IsSerializationTargetTypeValid(Type targetType)
        {
            return SerializationTargetTypes.Contains(targetType);
        }

        /// <summary>
        /// Mirrors TrySerialize step for step, using the deserialization type arrays and context
        /// flag.
        /// </summary>
        public bool TryDeserialize(object toDeserialize, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
        {
            string validationError;

            if (toDeserialize == null)
            {
                result = null;
                errors = new[] { "Cannot deserialize a null object." };
                return false;
            }
            if (targetType == null)
            {
                result = null;
                errors = new[] { "Cannot deserialize because target type is null." };
                return false;
            }
            if (!IsDeserializationContextValid(context))
            {
                result = null;
                errors = new[] { "Deserialization requires a context but the context was null." };
                return false;
            }
            if (!IsDeserializationSourceTypeValid(toDeserialize))
            {
                result = null;
                validationError = string.Format(CultureInfo.InvariantCulture, "Serializer doesn't support deserialization from source type '{0}'.", toDeserialize.GetType().Name);
                errors = new[] { validationError };
                return false;
            }

            if (!IsDeserializationTargetTypeValid(targetType))
            {
                result = null;
                validationError = string.Format(CultureInfo.InvariantCulture, "Serializer doesn't support deserialization to target type '{0}'.", targetType.Name);
                errors = new[] { validationError };
                return false;
            }

            return OnTryDeserialize(toDeserialize, targetType, out result, out errors, context, serializerService);
        }

        protected virtual bool IsDeserializationContextValid(Object context)
        {
            return (!DeserializationRequiresContext || context != null);
        }

        protected virtual bool IsDeserializationSourceTypeValid(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // As with serialization, only an exact runtime-type match counts.
            return DeserializationSourceTypes.Contains(obj.GetType());
        }

        protected virtual bool IsDeserializationTargetTypeValid(Type targetType)
        {
            return DeserializationTargetTypes.Contains(targetType);
        }
        #endregion

        /// <summary>
        /// Converts a <see cref="DateTime"/> to a string suitable for serialization.
        /// </summary>
        public static string ToString(DateTime dateTime)
        {
            // RoundtripKind keeps the DateTime Kind in the text: a UTC value gets a trailing "Z",
            // a local value gets its offset, and an unspecified value gets neither.
            return System.Xml.XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.RoundtripKind);
        }

        /// <summary>
        /// Tries to parse a string to a <see cref="DateTime"/>.
        /// </summary>
        public static bool TryParse(string text, out DateTime dateTime)
        {
            // Any exception from XmlConvert becomes a false return with the default DateTime.
            try
            {
                dateTime = System.Xml.XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
                return true;
            }
            catch
            {
                dateTime = default(DateTime);
                return false;
            }
        }

        /// <summary>
        /// Converts a <see cref="TimeSpan"/> to a string suitable for serialization.
        /// </summary>
        public static string ToString(TimeSpan timeSpan)
        {
            // A span of minus ninety minutes becomes "-0.01:30:00.0000000", since the format
            // itself writes the parts without a sign.
            return (timeSpan < TimeSpan.Zero ? "-" : "") + timeSpan.ToString(TimeSpanFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tries to parse a string to a <see cref="TimeSpan"/>.
        /// </summary>
        public static bool TryParse(string text, out TimeSpan timeSpan)
        {
            // A leading minus is stripped and restored through AssumeNegative, because the exact
            // format cannot match a sign.
            if (text != null && text.StartsWith("-", StringComparison.Ordinal))
            {
                return TimeSpan.TryParseExact(text.Substring(1), TimeSpanFormat, CultureInfo.InvariantCulture, TimeSpanStyles.AssumeNegative, out timeSpan);
            }
            // A null or unsigned text goes straight to the exact parse, which returns false when
            // the text does not match.
            return TimeSpan.TryParseExact(text, TimeSpanFormat, CultureInfo.InvariantCulture, out timeSpan);
        }
    }
}
