/*
 * Names keyboard backlights by integer id, so an int from elsewhere maps to a member by a plain
 * cast. KBN_INVALID_VALUE is -1, and the other members run without gaps from 0 to 28.
 */
namespace HardKeyboardAdapter
{
    public enum AlsarenKbdBacklightNameEnum
    {
        /// <summary>
        /// Sits outside the 0 to 28 range of real entries and marks that no backlight applies.
        /// </summary>
        KBN_INVALID_VALUE = -1,
        KBN_TGC = 0,
        KBN_M = 1,
        KBN_PW = 2,
        KBN_CF = 3,
        KBN_B = 4,
        KBN_CW = 5,
        KBN_PDI = 6,
        KBN_HARMONIC = 7,
        KBN_FREEZE = 8,
        KBN_AUTO = 9,
        KBN_ROI = 10,
        KBN_ALLKEYS = 11,
        KBN_MEASURE = 12,
        KBN_CLEAR = 13,
        KBN_ZOOM_BODYPATTERN = 14,
        KBN_CURSOR = 15,
        KBN_ENTER = 16,
        KBN_ROTATION_STEER = 17,
        KBN_DEPTH = 18,
        KBN_RIGHT = 19,
        KBN_LEFT = 20,
        KBN_TVI = 21,
        KBN_TD = 22,
        KBN_D4D = 23,
        KBN_PRINT = 24,
        KBN_STORE_TO_USB = 25,
        KBN_STORE_TO_HDD = 26,
        KBN_MD_LINE = 27,
        KBN_Freeze2 = 28
    }
}
