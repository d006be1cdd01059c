/*
 * Ids of the rotary controls (0 to 6) and the TGC slider (7), passed as the id argument of
 * IHardkeyboardCallback.Rotate.
 */
namespace HardKeyboardAdapter
{
    public enum SpecialKeyId
    {
        ROTORY_M = 0,
        ROTORY_PW = 1,
        ROTORY_CFM = 2,
        ROTORY_B = 3,
        ROTORY_BODY = 4,
        ROTORY_ROTATION = 5,
        ROTORY_DEPTH = 6,
        SLIDER_TGC = 7
    }
}
