/*
 * Static helpers that split text into tokens and cut off trailing # comments.
 */
using System;

namespace Alsaren.Models.Base.Utilities
{
    public class TokenHelper
    {
        /// <summary>
        /// Shared zero-length result returned for null input, so callers never receive null.
        /// </summary>
        private static readonly string[] EmptyStringArray = new string[0];

        public static string[] FromString(string tokens)
        {
            if (tokens == null)
                return EmptyStringArray;

            // Splits on spaces, tabs and line breaks and drops empty pieces, so "a  b\tc" yields
            // three tokens.
            return tokens.Split(new[] {' ', '\t', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string[] FromString(string tokens, string mask)
        {
            if (tokens == null)
                return EmptyStringArray;

            return FromString(tokens, new[] {mask});
        }

        public static string[] FromString(string tokens, string[] masks)
        {
            if (tokens == null)
                return EmptyStringArray;

            // Each mask is a whole separator string, not a set of single characters.
            return tokens.Split(masks, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string DeleteComment(string text)
        {
            // Text must not be null. For "gain 3 # note" the result is "gain 3 " with the trailing
            // space kept, and text without # is returned unchanged.
            char[] chars = text.ToCharArray();

            for (int i = 0; i < chars.Length; i ++)
            {
                if (chars[i] == '#')
                {
                    return new string(chars, 0, i);
                }
            }
            return text;
        }
    }
}
