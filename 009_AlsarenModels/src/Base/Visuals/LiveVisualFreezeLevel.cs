/*
 * Two shared freeze-level states, each built from a name and a numeric level.
 */
namespace Alsaren.Models.Base.Visuals
{
    public static class LiveVisualFreezeLevel
    {
        public static BaseState PowerBroken = new BaseState("PowerBorken", 0);
        public static BaseState TeeFunction = new BaseState("TeeFunction", 10);
    }
}
