/*
 * Wraps System.Convert for script code, giving each target type a probe that reports whether a
 * conversion would succeed and a method that performs it. A probe runs the real conversion,
 * discards the result and turns any exception into false, so it costs as much as the conversion
 * itself. All probes except the char one first send the input through ObjectHasAValue, so null and
 * "" report false. The conversion methods do not check anything and throw whatever System.Convert
 * throws.
 */
using System;
using Daltemex.Script.Common;

namespace Daltemex.Script.Api.Concrete
{
    public class Converter : IConverter
    {
        #region IConverter Members

        /// <summary>
        /// Returns false for null, for "", and for any input whose conversion throws. For example,
        /// "abc" fails with a format error, and 40000 fails with an overflow because it is above
        /// Int16.MaxValue (32767).
        /// </summary>
        public bool CanConvertToInt16(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToInt16(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only null and the empty string count as having no value. Any other object counts as
        /// having one, including a whitespace-only string, which is then left to the conversion to
        /// reject.
        /// </summary>
        private bool ObjectHasAValue(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // This is an exact runtime type match, so only string instances reach the emptiness
            // test below.
            if (ReferenceEquals(obj.GetType(), typeof(string)))
            {
                try
                {
                    if (!string.IsNullOrEmpty(((String) obj)))
                    {
                        return true;
                    }
                }
                catch (InvalidCastException)
                {
                    //some object of type string and thus assuming a value
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Null gives 0 here because Convert.ToInt16 maps null to zero, even though
        /// CanConvertToInt16(null) reports false.
        /// </summary>
        public short ToInt16(object obj)
        {
            return Convert.ToInt16(obj);
        }

        public bool CanConvertToInt32(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToInt32(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int ToInt32(object obj)
        {
            return Convert.ToInt32(obj);
        }

        public bool CanConvertToInt64(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToInt64(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public long ToInt64(object obj)
        {
            return Convert.ToInt64(obj);
        }

        public bool CanConvertToSingle(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToSingle(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public float ToSingle(object obj)
        {
            return Convert.ToSingle(obj);
        }

        /// <summary>
        /// String input is parsed with the current culture, so whether "1.5" or "1,5" converts
        /// depends on the machine's decimal separator.
        /// </summary>
        public bool CanConvertToDouble(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToDouble(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public double ToDouble(object obj)
        {
            return Convert.ToDouble(obj);
        }

        public bool CanConvertToDecimal(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToDecimal(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public decimal ToDecimal(object obj)
        {
            return Convert.ToDecimal(obj);
        }

        /// <summary>
        /// Strings convert only when they read "True" or "False", ignoring case and surrounding
        /// whitespace, so "1" fails. Numbers convert, with zero meaning false.
        /// </summary>
        public bool CanConvertToBoolean(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToBoolean(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ToBoolean(object obj)
        {
            return Convert.ToBoolean(obj);
        }

        /// <summary>
        /// Numeric inputs make Convert.ToDateTime throw InvalidCastException, so in practice only
        /// strings and DateTime values report true.
        /// </summary>
        public bool CanConvertToDateTime(object obj)
        {
            try
            {
                if (ObjectHasAValue(obj))
                {
                    Convert.ToDateTime(obj);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public DateTime ToDateTime(object obj)
        {
            return Convert.ToDateTime(obj);
        }

        /// <summary>
        /// This probe skips ObjectHasAValue, so null reaches Convert.ToChar, which returns '\0' for
        /// null, and the probe reports true. A string must be exactly one character long: "ab"
        /// throws and gives false.
        /// </summary>
        public bool CanConvertToChar(object obj)
        {
            try
            {
                Convert.ToChar(obj);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public char ToChar(object obj)
        {
            return Convert.ToChar(obj);
        }

        /// <summary>
        /// Null maps to an empty string. Other values are formatted by Convert.ToString using the
        /// current culture.
        /// </summary>
        public string ToString(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return Convert.ToString(obj);
        }

        #endregion
    }
}
