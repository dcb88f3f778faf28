/*
 * Splits integers into upper and lower halves or nibbles and joins halves back; ReverseBits uses
 * IsOdd to mirror a byte's bit order, and ReverseBytes mirrors an array's element order.
 */
using System;

namespace Daltemex.Common.Math
{
    public class TelvidorMath
    {
        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private TelvidorMath() { }

        public static UInt32 Hi(UInt64 Value)
        {
            return (UInt32)((Value & 0xFFFFFFFF00000000) >> 32);
        }

        public static UInt16 Hi(UInt32 Value)
        {
            return (UInt16)((Value & 0x00000000FFFF0000) >> 16);
        }

        public static Byte Hi(UInt16 Value)
        {
            return (Byte)((Value & 0x000000000000FF00) >> 8);
        }

        public static Byte Hi(byte Value)
        {
            return (Byte)((Value & 0xF0) >> 4);
        }

        public static bool IsOdd(Int64 Value)
        {
            return ((Value & 0x0000000000000001) != 0);
        }

        public static UInt32 Lo(UInt64 Value)
        {
            return (UInt32)(Value & 0x00000000FFFFFFFF);
        }

        public static UInt16 Lo(UInt32 Value)
        {
            return (UInt16)(Value & 0x000000000000FFFF);
        }

        public static Byte Lo(UInt16 Value)
        {
            return (Byte)(Value & 0x00000000000000FF);
        }

        public static Byte Lo(byte Value)
        {
            return (Byte)(Value & 0x0F);
        }

        public static UInt32 MakeUInt(UInt16 Low, UInt16 High)
        {
            // Low fills bits 0 to 15 and High bits 16 to 31, so Low 0x1234 with High 0xABCD gives
            // 0xABCD1234.
            return (UInt32)((UInt32)Low | (((UInt32)High) << 16));
        }

        public static UInt16 MakeUShort(byte Low, byte High)
        {
            return (UInt16)((UInt16)Low | (((UInt16)High) << 8));
        }

        public static byte ReverseBits(byte Value)
        {
            byte nRet = 0;

            for (int i = 0; i < 8; i++)
            {
                // Each pass copies the current lowest bit of Value into the lowest bit of nRet.
                if (TelvidorMath.IsOdd(Value)) nRet++;

                // Shifting is skipped on the last pass so the eighth bit stays at bit 0; 0x01 thus
                // ends as 0x80 after seven shifts of nRet.
                if (i < 7)
                {
                    Value >>= 1;
                    nRet <<= 1;
                }
            }
            return nRet;
        }

        public static byte[] ReverseBytes(byte[] Value)
        {
            // The input is left unchanged; an empty input gives an empty array.
            byte[] retBytes = new byte[Value.Length];
            for (int i = 0; i < Value.Length; i++)
            {
                retBytes[i] = Value[Value.Length - i - 1];
            }

            return retBytes;
        }
    }
}
