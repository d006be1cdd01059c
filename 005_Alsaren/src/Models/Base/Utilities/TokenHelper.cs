/*
 * Splits text into tokens and strips trailing comments. A null input yields a shared empty array,
 * and empty tokens are always dropped.
 */
using System;

namespace Alsaren.Models.Base.Utilities
{
    /// <summary>
    /// 字符解析类
    /// </summary>
    public class TokenHelper
    {
        /// <summary>
        /// 空字符串数组
        /// </summary>
        private static string[] EmptyStringArray = new string[0];

        /// <summary>
        /// 将字符串解析转为[]字符串
        /// </summary>
        public static string[] FromString(string tokens)
        {
            if (tokens == null)
                return EmptyStringArray;

            // Runs of whitespace count as one gap, so " a  b\n" gives ["a", "b"].
            return tokens.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 将字符串隔开的方式解析为[]数组
        /// </summary>
        public static string[] FromString(string tokens, string mask)
        {
            if (tokens == null)
                return EmptyStringArray;

            // Delegates to the multi-separator overload, so "a,,b" with "," gives ["a", "b"].
            return FromString(tokens, new[] { mask });
        }


        /// <summary>
        ///  按多个分隔符将字符串解析为[]数组
        /// </summary>
        public static string[] FromString(string tokens, string[] masks)
        {
            if (tokens == null)
                return EmptyStringArray;

            return tokens.Split(masks, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        ///  删除# 后的字符串
        /// </summary>
        public static string DeleteComment(string text)
        {
            // text must not be null, because ToCharArray is called on it. Everything from the
            // first '#' on is cut, so "x = 1 # note" becomes "x = 1 " with the space kept.
            char[] chars = text.ToCharArray();
            for (int byteIndex = 0; byteIndex < chars.Length; byteIndex++)
            {
                
                if (chars[byteIndex] == '#')
                {
                    return new string(chars, 0, byteIndex);
                }
            }
            return text;
        }
    }
}
