/*
 * Converts DisplayModeEnum values to and from fixed text by array position: the index of a string
 * in Representations is used as the enum's numeric value. The array order must therefore match the
 * enum values 0 to 6. Text that matches nothing, and any value outside 0–6, fall back to Normal.
 */
using Alsaren.Infrastructure.Enums;
namespace Alsaren.Enums
{
    public static class DisplayModeEnumConverter
    {
        private static readonly string[] Representations = {
                                                             "UpDown13B"
                                                             , "UpDownHalfHalf"  
                                                             , "UpDown23B"  
                                                             , "SideBySideHalfHalf"
                                                             , "SideBySide14BOther"
                                                             , "FullOther"
                                                             , "FullTissue"
                                                         };

        /// <summary>
        /// The match is ordinal and case-sensitive. For example, "UpDown23B" is at index 2 and
        /// returns (DisplayModeEnum)2, while "updown23b" or null matches nothing and returns
        /// Normal.
        /// </summary>
        public static DisplayModeEnum FromText(string value)
        {
            DisplayModeEnum conclusion = DisplayModeEnum.Normal;
            for (int i = 0; i < Representations.Length; i++)
            {
                if (Representations[i] == value)
                {
                    conclusion = (DisplayModeEnum)i;
                    break;
                }
            }
            return conclusion;
        }

        public static string ToText(DisplayModeEnum displayMode)
        {
            var index = (int)displayMode;
            // The range check keeps negative or too-large values from indexing outside the array;
            // for example, (DisplayModeEnum)5 gives "FullOther", and (DisplayModeEnum)7 gives
            // "Normal".
            if (index >= 0 && index < Representations.Length)
            {
                return Representations[index];
            }
            return "Normal";
        }
    }
}
