using System;
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// string 的扩展方法类
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 按照最大长度分割字符串
        /// </summary>
        /// <param name="str">原字符串</param>
        /// <param name="maxLength">最大长度</param>
        /// <returns>分割后的字符串数组,若不能分割,则返回包含原字符串的数组</returns>
        public static IEnumerable<string> Split(this string str, int maxLength)
        {
            // With maxLength 4, a 10-character string yields chunks of 4, 4 and 2 characters; an
            // empty string yields no chunks.
            for (int index = 0; index < str.Length; index += maxLength)
            {
                yield return str.Substring(index, Math.Min(maxLength, str.Length - index));
            }
        }

        /// <summary>
        /// The text of the key in the current language (see TranslateHelper).
        /// </summary>
        public static string Translate(this string key)
        {
            return TranslateHelper.Translate(key);
        }

        public static string Translate(this string key, bool returnKeyIfMissing, bool bilingual)
        {
            return TranslateHelper.Translate(key, returnKeyIfMissing, bilingual);
        }
    }
}
