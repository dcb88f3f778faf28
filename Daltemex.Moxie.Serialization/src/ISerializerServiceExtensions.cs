/*
 * Adds convenience overloads on top of the two core ISerializerService methods. Overloads without
 * a context pass null for it, generic overloads request typeof(T) and accept the result only when
 * it is an instance of T, and the XML helpers move between objects, XElement and XML strings.
 * Failures leave result at null or default(T) and describe the cause in errors. The string-based
 * deserializers validate and parse the text with XElement.Parse, then hand the element to the core
 * TryDeserialize, so the implementation sees an XElement rather than the original string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Moxie.Serialization
{
    public static class ISerializerServiceExtensionMethods
    {
        /// <summary>
        /// There is no null check here, so calling the interface method on a null serializer throws
        /// NullReferenceException instead of returning false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static bool TrySerialize(this ISerializerService serializer, object toSerialize, Type targetType, out object result, out string[] errors)
        {
            return serializer.TrySerialize(toSerialize, targetType, out result, out errors, context: null);

        }


        public static bool TrySerialize<T>(this ISerializerService serializer, object toSerialize, out T result, out string[] errors)
        {
            return serializer.TrySerialize<T>(toSerialize, out result, out errors, context: null);
        }

        /// <summary>
        /// Succeeds only when the implementation's result is an instance of T. A null result never
        /// passes the is test, so an implementation that returns true with a null result still
        /// gives false plus the type message. When the result is a T, the implementation's own
        /// success flag and errors are passed through unchanged, even if it reported failure.
        /// </summary>
        public static bool TrySerialize<T>(this ISerializerService serializer, object toSerialize, out T result, out string[] errors, object context)
        {

            if(serializer == null)
            {
                errors = new string[] { "serializer object is null." };
                result = default(T);

                return false;
            }

            object serialized = null;
            string[] subErrors = null;

            bool success = serializer.TrySerialize(toSerialize, typeof(T), out serialized, out subErrors, context);


            if (serialized is T)
            {
                result = (T)serialized;
                errors = subErrors;
                return success;
            }
            else
            {
                result = default(T);

                // Replaces a missing error list with an empty one so the type message can always
                // be appended. For example, implementation errors {"a"} become {"a", type
                // message}, and a null list becomes just {type message}.
                if (subErrors == null)
                {
                    subErrors = new string[0];
                }

                // Uses typeof(T).Name, so the message shows the short type name without its
                // namespace.
                string errorMessage = string.Format(CultureInfo.InvariantCulture, "Result coult not be serialized to type '{0}'.", typeof(T).Name);

                errors = subErrors.Concat(new string[] { errorMessage }).ToArray();
                return false;


            }
        }

        /// <summary>
        /// As with TrySerialize, a null serializer throws here rather than being reported in
        /// errors.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static bool TryDeserialize(this ISerializerService serializer, object toDeserialize, Type targetType, out object result, out string[] errors)
        {
            return serializer.TryDeserialize(toDeserialize, targetType, out result, out errors, context:  null);
        }



        public static bool TryDeserialize<T>(this ISerializerService serializer, object toDeserialize, out T result, out string[] errors)
        {
            return serializer.TryDeserialize<T>(toDeserialize, out result, out errors, context: null);
        }

        /// <summary>
        /// Applies the same acceptance rule as the generic TrySerialize: the result must be an
        /// instance of T, otherwise false is returned with the type message appended to any
        /// implementation errors.
        /// </summary>
        public static bool TryDeserialize<T>(this ISerializerService serializer, object toDeserialize, out T result, out string[] errors, object context)
        {

            if (serializer == null)
            {
                errors = new string[] { "serializer object is null." };
                result = default(T);

                return false;
            }

            object deserialized = null;
            string[] subErrors = null;

            

            bool success = serializer.TryDeserialize(toDeserialize, typeof(T), out deserialized, out subErrors, context);


            if (deserialized is T)
            {
                result = (T)deserialized;
                errors = subErrors;
                return success;
            }
            else
            {
                result = default(T);

                if (subErrors == null)
                {
                    subErrors = new string[0];
                }

                string errorMessage = string.Format(CultureInfo.InvariantCulture, "Result coult not be deserialized to type '{0}'.", typeof(T).Name);

                errors = subErrors.Concat(new string[] { errorMessage }).ToArray();
                return false;


            }

            
        }
    }

    public static class ISerializerServiceExtensionMethodsXml
    {
        #region ISerializerServiceExtensionMethodsXml

        /*
         * XML Extension methods for XElement
        */
        public static bool TrySerializeToXElement(this ISerializerService serializer, object toSerialize, out XElement result, out string[] errors)
        {

            return serializer.TrySerializeToXElement(toSerialize, out result, out errors, context: null);

        }

        /// <summary>
        /// Asks the implementation for an XElement and accepts the result only if it actually is
        /// one. Any failure reported by the implementation returns false with its errors. A result
        /// of another type, including null, returns false with a single fixed message, and on
        /// success errors is set to null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static bool TrySerializeToXElement(this ISerializerService serializer, object toSerialize, out XElement result, out string[] errors, object context)
        {
            object serialized = null;
            bool success = serializer.TrySerialize(toSerialize, typeof(XElement),out serialized,out errors, context);

            if(!success)
            {
                result = null;
                return false;
            }

            XElement xmlResult = serialized as XElement;

            success = serializer.TrySerialize(toSerialize, typeof(XElement),out serialized, out errors, context);

            if (!success)
            {
                result = null;
                return false;
            }

            if (xmlResult == null)
            {
                result = null;
                errors = new string[] { "Could not serialize object to XElement." };
                return false;
            }
            else
            {
                result = xmlResult;
                errors = null;
                return true;
            }
        }

        /*
         * XML Extension methods for XML String
        */
        public static bool TrySerializeToXmlString(this ISerializerService serializer, object toSerialize, out string result, out string[] errors)
        {
            return serializer.TrySerializeToXmlString(toSerialize, out result, out errors, context: null);
        }

        /// <summary>
        /// Builds on TrySerializeToXElement, so it fails in the same cases and returns the same
        /// errors. The element is then rendered with XElement.ToString(), which produces indented
        /// text by default.
        /// </summary>
        public static bool TrySerializeToXmlString(this ISerializerService serializer, object toSerialize, out string result, out string[] errors, object context)
        {
            XElement resultElement = null;

            bool success = serializer.TrySerializeToXElement(toSerialize, out resultElement, out errors, context);

            if(!success)
            {
                result = null; // success/failure will be based on whether XML was "serialized"
                return false;
            }

            if(resultElement == null)
            {
                result = null;
                return true;
            }

            result = resultElement.ToString();
            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1007:UseGenericsWhereAppropriate")]
        public static bool TryDeserializeFromXmlString(this ISerializerService serializer, string toDeserialize, Type targetType, out object result, out string[] errors)
        {
            return serializer.TryDeserializeFromXmlString(toDeserialize, targetType, out result, out errors, context: null);
        }


        /// <summary>
        /// The null check comes before the whitespace check so that each case gets its own message.
        /// Text made only of spaces or newlines is rejected before any parsing is attempted.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1007:UseGenericsWhereAppropriate")]
        public static bool TryDeserializeFromXmlString(this ISerializerService serializer, string toDeserialize, Type targetType, out object result, out string[] errors, object context)
        {
            if(serializer == null)
            {
                errors = new string[] {"serializer object is null."} ;
                result = null;

                return false;
            }

            if (toDeserialize == null)
            {
                result = null;
                errors = new string[] { "toDeserialize is null." };
                return false;
            }

            if(string.IsNullOrWhiteSpace(toDeserialize))
            {
                result = null;
                errors = new string[] { "toDeserialize is empty." };
                return false;
            }


            XElement parsedValue = null;
            try
            {
                // Parse expects exactly one root element. Any exception ends the call with a
                // generic message, followed by the exception's own message as a second entry.
                parsedValue = XElement.Parse(toDeserialize);
            }
            catch (Exception ex)
            {
                result = null;
                errors = new string[] { "toDeserialize could not be parsed as XML.", ex.Message };
                return false;
            }

            // The implementation receives the parsed XElement as toDeserialize, and the requested
            // targetType is passed through as given.
            return serializer.TryDeserialize(parsedValue, targetType, out result, out errors, context);
        }

        public static bool TryDeserializeFromXmlString<T>(this ISerializerService serializer, string toDeserialize, out T result, out string[] errors)
        {
            return serializer.TryDeserializeFromXmlString<T>(toDeserialize, out result, out errors, context: null);
        }

        /// <summary>
        /// Has no serializer null check of its own. A null serializer is reported by the generic
        /// TryDeserialize, but only after the text has been checked and successfully parsed.
        /// </summary>
        public static bool TryDeserializeFromXmlString<T>(this ISerializerService serializer, string toDeserialize, out T result, out string[] errors, object context)
        {
            if (toDeserialize == null)
            {
                result = default(T);
                errors = new string[] { "toDeserialize is null." };
                return false;
            }

            if (string.IsNullOrWhiteSpace(toDeserialize))
            {
                result = default(T);
                errors = new string[] { "toDeserialize is empty." };
                return false;
            }


            XElement parsedValue = null;
            try
            {
                parsedValue = XElement.Parse(toDeserialize);
            }
            catch (Exception ex)
            {
                result = default(T);
                errors = new string[] { "toDeserialize could not be parsed as XML.", ex.Message };
                return false;
            }

            // Passes the parsed element on, so the result must also pass the generic instance-of-T
            // check before it is accepted.
            return serializer.TryDeserialize<T>(parsedValue, out result, out errors, context);
        }
        #endregion ISerializerServiceExtensionMethodsXml
    }
}
