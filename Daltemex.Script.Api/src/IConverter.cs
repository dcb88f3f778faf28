namespace Daltemex.Script.Api
{
    using System;

    /// <summary>
    /// Provides all system conversion rules
    /// </summary>
    public interface IConverter
    {
        /// <summary>
        /// Checks to see if a value can be converted to an Int16 data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to Int16 data type.
        /// </returns>
        bool CanConvertToInt16(object obj);

        /// <summary>
        /// Converts a value to an Int16 data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Int16 value converted from the obj object.</returns>
        short ToInt16(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to an Int32 data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to Int32 data type.
        /// </returns>
        bool CanConvertToInt32(object obj);

        /// <summary>
        /// Converts a value to an Int32 data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Int32 value converted from the obj object.</returns>
        int ToInt32(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to an Int64 data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to Int64 data type.
        /// </returns>
        bool CanConvertToInt64(object obj);

        /// <summary>
        /// Converts a value to an Int64 data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Int64 value converted from the obj object.</returns>
        long ToInt64(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to a float data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to float data type.
        /// </returns>
        bool CanConvertToSingle(object obj);

        /// <summary>
        /// Converts a value to an float data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Double value converted from the obj object.</returns>
        float ToSingle(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to a double data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to double data type.
        /// </returns>
        bool CanConvertToDouble(object obj);

        /// <summary>
        /// Converts a value to an double data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Double value converted from the obj object.</returns>
        double ToDouble(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to an Decimal data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to Decimal data type.
        /// </returns>
        bool CanConvertToDecimal(object obj);

        /// <summary>
        /// Converts a value to an Decimal data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Decimal value converted from the obj object.</returns>
        decimal ToDecimal(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to an Boolean data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to Boolean data type.
        /// </returns>
        bool CanConvertToBoolean(object obj);

        /// <summary>
        /// Converts a value to an Boolean data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Boolean value converted from the obj object.</returns>
        bool ToBoolean(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to an DateTime data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to DateTime data type.
        /// </returns>
        bool CanConvertToDateTime(object obj);

        /// <summary>
        /// Converts a value to an System.DateTime data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new DateTime value converted from the obj object.</returns>
        DateTime ToDateTime(object obj);

        /// <summary>
        /// Checks to see if a value can be converted to an Char data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A value indicating whether the obj can be converted to Char data type.
        /// </returns>
        bool CanConvertToChar(object obj);

        /// <summary>
        /// Converts a value to an System.Char data type.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>A new Char value converted from the obj object.</returns>
        char ToChar(object obj);

        /// <summary>
        /// Converts the object to its String equivalent representation.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// The String equivalent representation of the value.
        /// </returns>
        new string ToString(object obj);
    }
}
