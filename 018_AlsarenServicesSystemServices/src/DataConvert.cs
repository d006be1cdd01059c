/*
 * Parses numbers typed as text into integers, byte arrays and a 16-bit word. HexDecStringToNumber
 * reads one token as decimal, or as hex when it starts with "0x" or "0X". InputDataToByteArray
 * splits space-separated tokens, converts each through HexDecStringToNumber and rejects any value
 * above 0xff. HexStringToByteArray accepts only bare hex tokens of up to two digits. The array and
 * word methods report failure by returning false instead of throwing. A false result can still
 * leave the ref argument replaced or partly written.
 */
using System;
using Alsaren.Infrastructure;

namespace Alsaren.Services.SystemServices
{
    class DataConvert
    {
        /// <summary>
        /// Examples: "0x1F" gives 31 and " 200 " gives 200. A malformed hex token is logged and
        /// returns 0. A malformed decimal token throws to the caller. A null argument throws at
        /// Trim.
        /// </summary>
        public static UInt32 HexDecStringToNumber(string sTemp)
        {
            UInt32 numTemp = 0;
            sTemp = sTemp.Trim();
            // IndexOf equal to 0 means the prefix sits at the very start, so a token such as
            // "10x5" is treated as decimal.
            if (sTemp.IndexOf("0x", StringComparison.Ordinal) == 0 || sTemp.IndexOf("0X", StringComparison.Ordinal) == 0)
            {
                try
                {
                    sTemp = sTemp.Substring(2);
                    numTemp = Convert.ToUInt32(sTemp, 16);
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("SMBManager DataConvert Exception. Details: {0}", e);
                }
            }
            else
            {
                numTemp = Convert.ToUInt32(sTemp);
            }
            return numTemp;
        }

        public static bool InputDataToByteArray(string sTemp, ref byte[] baByte)
        {
            try
            {
                sTemp = sTemp.Trim();
                // Split uses one space, so two adjacent spaces yield an empty token. An empty
                // token throws in the decimal branch and the method returns false. An empty input
                // also gives one empty token, so it returns false too.
                string[] sTempArray = sTemp.Split(' ');
                UInt32 numTemp32 = (UInt32)sTempArray.Length;

                baByte = new byte[numTemp32];
                for (uint loop = 0; loop < numTemp32; loop++)
                {
                    UInt32 numTemp = DataConvert.HexDecStringToNumber(sTempArray[loop]);
                    string sItem = sTempArray[loop].Trim();
                    if (numTemp == 0 && (sItem.StartsWith("0x", StringComparison.Ordinal) || sItem.StartsWith("0X", StringComparison.Ordinal)))
                    {
                        // A 0 result for hex may mean a parse failure; this throws when the digits are malformed.
                        Convert.ToUInt32(sItem.Substring(2), 16);
                    }
                    // Example: "0x100" parses to 256, which is above 0xff, so the method returns
                    // false. "255" and "0xFF" both store 0xFF.
                    if (numTemp > 0xff)
                    {
                        return false;
                    }
                    baByte[loop] = (byte)numTemp;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool HexStringToByteArray(string sTemp, ref byte[] baByte)
        {
            try
            {
                sTemp = sTemp.Trim();
                string[] sTempArray = sTemp.Split(' ');
                UInt32 numTemp32 = (UInt32)sTempArray.Length;

                baByte = new byte[numTemp32];
                for (uint loop = 0; loop < numTemp32; loop++)
                {
                    // Example: "1A 0F" gives {0x1A, 0x0F}. "1FF" is rejected by this length check
                    // before it can be parsed.
                    if (sTempArray[loop].Length > 2)
                        return false;
                    baByte[loop] = Convert.ToByte(sTempArray[loop], 16);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool TwoByteHexStringToWord(string sTemp, ref ushort wData)
        {
            try
            {
                sTemp = sTemp.Trim();
                string[] sTempArray = sTemp.Split(' ');
                if (sTempArray.Length != 2)
                    return false;
                // The first token is the low byte and the second the high byte, so "34 12" gives
                // 0x1234. If the second token fails to parse, wData already holds the first byte.
                wData = Convert.ToByte(sTempArray[0], 16);
                wData = (ushort)(wData + (Convert.ToByte(sTempArray[1], 16) << 8));
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
