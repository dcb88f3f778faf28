/*
 * Converts log key/value entries between their string form and typed values, chosen by
 * LogKeyValuePairDataType. ConvertStringToDataType parses text using invariant culture for most
 * types and maps empty input to null for non-text types. It wraps any parse failure in an
 * ArgumentException that carries the original exception. ConvertDataTypeToString writes
 * culture-independent text through XmlConvert or the Serializer helpers and rejects values whose
 * runtime type does not match the requested data type. The two are not exact inverses: parsed
 * dates come back converted to UTC, and StringChoice arrays are joined but never split again.
 */
namespace Daltemex.Moxie.ContentLogging
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Xml;

    using Daltemex.Moxie.Serialization;

    public static class LogKeyValueConverter
    {
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static object ConvertStringToDataType( string value, LogKeyValuePairDataType dataType )
        {
            try
            {
                object convertedValue = null;
                switch( dataType )
                {
                    case LogKeyValuePairDataType.Text:
                    case LogKeyValuePairDataType.StringChoice:
                    case LogKeyValuePairDataType.SingleChoice:
                        {
                            // Text-like types never yield null: a null input becomes an empty
                            // string and an empty input stays empty, whereas the other types below
                            // turn both into null.
                            if( value == null )
                            {
                                return string.Empty;
                            }

                            convertedValue = value;
                        }
                        break;

                    case LogKeyValuePairDataType.Integer:
                        {
                            // Null and empty both mean no value here and give null rather than 0;
                            // whitespace is not treated as empty and reaches int.Parse, which
                            // rejects it with a FormatException that is wrapped below.
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                convertedValue = int.Parse( value, CultureInfo.InvariantCulture );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.ShortInteger:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                convertedValue = short.Parse( value, CultureInfo.InvariantCulture );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.LongInteger:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                convertedValue = long.Parse( value, CultureInfo.InvariantCulture );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.Boolean:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                // bool.Parse takes no culture and accepts only "True" or "False"
                                // in any letter case, with surrounding whitespace allowed, so
                                // inputs such as "1" or "yes" fail.
                                convertedValue = bool.Parse( value );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.DateTime:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                // The parsed time is converted to UTC. A string without an offset
                                // or zone marker parses as unspecified kind, which ToUniversalTime
                                // treats as local time, so the result shifts by the machine's
                                // offset.
                                convertedValue = DateTime.Parse( value, CultureInfo.InvariantCulture )
                                                         .ToUniversalTime();
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.Single:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                convertedValue = float.Parse( value, CultureInfo.InvariantCulture );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.Double:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                convertedValue = double.Parse( value, CultureInfo.InvariantCulture );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.Decimal:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                convertedValue = decimal.Parse( value, CultureInfo.InvariantCulture );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.Guid:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                convertedValue = Guid.Parse( value );
                            }
                        }
                        break;

                    case LogKeyValuePairDataType.TimeSpan:
                        {
                            if( string.IsNullOrEmpty( value ) )
                            {
                                convertedValue = null;
                            }
                            else
                            {
                                TimeSpan timeSpan;
                                long numberOfTicks;

                                // A plain integer is read as a tick count: "600000000" is
                                // 600,000,000 ticks of 100 ns each, which is 60 seconds, so the
                                // result is 00:01:00.
                                if( long.TryParse( value, out numberOfTicks ) )
                                {
                                    convertedValue = TimeSpan.FromTicks( long.Parse( value, CultureInfo.InvariantCulture ) );
                                }
                                else if( TimeSpan.TryParse( value, out timeSpan ) )
                                {
                                    convertedValue = timeSpan;
                                }
                                else
                                {
                                    // Last attempt, with invariant culture; if this also fails,
                                    // its exception is wrapped into the ArgumentException below.
                                    convertedValue = TimeSpan.Parse( value, CultureInfo.InvariantCulture );
                                }
                            }
                        }
                        break;

                    // Data types without a case here are not rejected; they fall through and
                    // return null.
                    default:
                        break;
                }

                return convertedValue;
            }
            catch( Exception ex )
            {
                throw new ArgumentException( string.Format( CultureInfo.InvariantCulture, "Failed to convert value '{0}' to data type '{1}'", value, dataType ), ex );
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static string ConvertDataTypeToString( object value, LogKeyValuePairDataType dataType )
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Computed once for the Text and choice cases; null when value is not a string.
            var stringValue = value as string;

            switch (dataType)
            {
                case LogKeyValuePairDataType.Text:
                    {
                        if( stringValue != null )
                        {
                            return stringValue;
                        }
                    }
                    break;

                case LogKeyValuePairDataType.Integer:
                    {
                        if( value is int )
                        {
                            // XmlConvert writes culture-independent text, e.g. 1234567 becomes
                            // "1234567" with no group separators, which matches the
                            // invariant-culture parse in ConvertStringToDataType.
                            return XmlConvert.ToString( (int)value );
                        }

                        if( value is int? )
                        {
                            var nullableValue = (int?)value;

                            return XmlConvert.ToString( nullableValue.Value );
                        }
                    }
                    break;

                case LogKeyValuePairDataType.ShortInteger:
                    {
                        if (value is short)
                        {
                            return XmlConvert.ToString((short)value);
                        }

                        if (value is short?)
                        {
                            var nullableValue = (short?)value;

                            return XmlConvert.ToString(nullableValue.Value);
                        }
                    }
                    break;

                case LogKeyValuePairDataType.LongInteger:
                    {
                        if (value is long)
                        {
                            return XmlConvert.ToString((long)value);
                        }

                        if (value is long?)
                        {
                            var nullableValue = (long?)value;

                            return XmlConvert.ToString(nullableValue.Value);
                        }
                    }
                    break;

                case LogKeyValuePairDataType.Boolean:
                    {
                        if( value is bool )
                        {
                            // XmlConvert writes lowercase "true" or "false", which bool.Parse
                            // above accepts because it ignores case.
                            return XmlConvert.ToString( (bool)value );
                        }

                        if( value is bool? )
                        {
                            var nullableValue = (bool?)value;

                            return XmlConvert.ToString( nullableValue.Value );
                        }
                    }
                    break;

                case LogKeyValuePairDataType.DateTime:
                    {
                        if( value is DateTime )
                        {
                            // Dates and time spans use the Serializer helpers instead of
                            // XmlConvert, so their text format is set by that class.
                            return                                 Serializer.ToString((DateTime)value );
                        }

                        if( value is DateTime? )
                        {
                            var nullableValue = (DateTime?)value;

                            return Serializer.ToString(nullableValue.Value );
                        }
                    }
                    break;

                case LogKeyValuePairDataType.Single:
                    {
                        if( value is float )
                        {
                            // For float and double, XmlConvert writes the special values as "INF",
                            // "-INF" and "NaN".
                            return XmlConvert.ToString( (float)value );
                        }

                        if( value is float? )
                        {
                            var nullableValue = (float?)value;

                            return XmlConvert.ToString( nullableValue.Value );
                        }
                    }
                    break;

                case LogKeyValuePairDataType.Double:
                    {
                        if( value is double )
                        {
                            return XmlConvert.ToString( (double)value );
                        }

                        if( value is double? )
                        {
                            var nullableValue = (double?)value;

                            return XmlConvert.ToString( nullableValue.Value );
                        }
                    }
                    break;

                case LogKeyValuePairDataType.Decimal:
                    {
                        if( value is decimal )
                        {
                            return XmlConvert.ToString( (decimal)value );
                        }

                        if( value is decimal? )
                        {
                            var nullableValue = (decimal?)value;

                            return XmlConvert.ToString( nullableValue.Value );
                        }
                    }
                    break;

                case LogKeyValuePairDataType.Guid:
                    {
                        if (value is Guid)
                        {
                            // XmlConvert writes the GUID in the hyphenated form, which Guid.Parse
                            // above reads back.
                            return XmlConvert.ToString((Guid)value);
                        }

                        if (value is Guid?)
                        {
                            var nullableValue = (Guid?)value;

                            return XmlConvert.ToString(nullableValue.Value);
                        }
                    }
                    break;

                case LogKeyValuePairDataType.TimeSpan:
                    {
                        if( value is TimeSpan )
                        {
                            return Serializer.ToString( (TimeSpan)value );
                        }

                        if( value is TimeSpan? )
                        {
                            var nullableValue = (TimeSpan?)value;

                            return Serializer.ToString(nullableValue.Value);
                        }
                    }
                    break;
                // SingleChoice accepts only a single string, unlike StringChoice below.
                case LogKeyValuePairDataType.SingleChoice:
                    if (stringValue != null)
                    {
                        return stringValue;
                    }
                    break;
                case LogKeyValuePairDataType.StringChoice:
                    if (stringValue != null)
                    {
                        return stringValue;
                    }

                    // A string array is joined with commas, e.g. "red" and "blue" give "red,blue";
                    // ConvertStringToDataType returns such text unchanged as one string, so the
                    // array shape is not restored.
                    var stringValues = value as string[];

                    if (stringValues != null)
                    {
                        return string.Join(",", stringValues);
                    }
                    break;
            }

            // Reached for every type mismatch and for data types the switch does not handle;
            // Debug.Fail raises an assertion only in builds with DEBUG defined, and the
            // ArgumentException is thrown in either case.
            string exceptionMessage = string.Format( CultureInfo.InvariantCulture, "Unable to convert value '{0}' to data type '{1}'.", value, dataType );

            Debug.Fail(exceptionMessage);

            throw new ArgumentException(exceptionMessage, "value");
        }
    }
}
