/*
 * Converts between byte arrays, bit sequences and hexadecimal text. The bool and BitArray forms
 * keep bits in big-endian order: the first element is the most significant bit of the first byte.
 * The reverse, convert, reverse steps produce that order from BitArray's
 * least-significant-bit-first packing. Hex strings are parsed piece by piece through
 * HexStringToUint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Utilities
{
    public class ByteUtil
    {
        public ByteUtil()
        {
        }

        public static BitArray BytesToBitArray(byte[] bytes)
        {
            var bools = BytesToBools(bytes);
            var bits = new BitArray(bools);
            return bits;
        }

        public static byte[] BitArrayToBytes(BitArray bits)
        {
            var bools = BitArrayToBools(bits);
            return BoolsToBytes(bools);
        }

        public static bool[] BitArrayToBools(BitArray bits)
        {
            var bools = new bool[bits.Length];
            bits.CopyTo(bools, 0);
            return bools;
        }

        /// <summary>
        /// Bools are right-aligned into whole bytes, so short input gets leading zero bits. For
        /// example, {true,false,false,false} reverses to bit 3 set, giving the single byte 0x08. An
        /// empty array still yields one zero byte, because (0 - 1) / 8 + 1 is 1.
        /// </summary>
        public static byte[] BoolsToBytes(bool[] bools)
        {
            var tmp = bools.Reverse().ToArray();
            var bits = new BitArray(tmp);
            var temp = new byte[(bits.Length - 1) / 8 + 1];
            bits.CopyTo(temp, 0);
            temp = temp.Reverse().ToArray();
            return temp;
        }

        /// <summary>
        /// Example: bytes {0x01, 0x80} become seven false, true, true, seven false, which reads as
        /// 00000001 10000000.
        /// </summary>
        public static bool[] BytesToBools(byte[] bytes)
        {
            var tmp = bytes.Reverse().ToArray();
            var bits = new BitArray(tmp);
            var bools = BitArrayToBools(bits);
            bools = bools.Reverse().ToArray();
            return bools;
        }

        public static uint HexStringToUint(string sTemp)
        {
            uint iValue = 0;
            sTemp = sTemp.Trim();
            // With a 0x or 0X prefix, a parse failure is swallowed and 0 is returned. Without a
            // prefix, the Convert exception reaches the caller.
            if (((sTemp.IndexOf("0x") == 0) || (sTemp.IndexOf("0X") == 0)))
            {
                try
                {
                    sTemp = sTemp.Substring(2);
                    iValue = Convert.ToUInt32(sTemp, 16);
                }
                catch
                {
                }

            }
            else
            {
                iValue = Convert.ToUInt32(sTemp, 16);
            }
            return iValue;
        }
        /// <summary>
        /// Translate hex string to byte array;
        /// </summary>
        public static byte[] HexStringToBytes(string hexStr)
        {
            var tmpStr = hexStr;
            if ((tmpStr.IndexOf("0x") == 0) || (tmpStr.IndexOf("0X") == 0))
            {
                tmpStr = hexStr.Substring(2);
            }

            var bStr = tmpStr.Split(2).ToList();

            byte[] ret = new byte[bStr.Count];

            for (int index = 0; index < bStr.Count; index++)
            {
                var val = HexStringToUint(bStr[index]);
                // Any piece from Split(2) that parses above 0xFF makes the whole result null.
                if (val > 0xff)
                {
                    return null;
                }
                ret[index] = (byte)val;
            }
            return ret;
        }
    }
}
