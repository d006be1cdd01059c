/*
 * Shared mode panel states, each a BaseState built from a name and an integer; Hidden alone uses a
 * negative number.
 */
using Alsaren.Models.Base;

namespace Alsaren.Modules.TouchPanelModule.CommonPanel
{
    public static class ModePanelStates
    {
        public static BaseState Hidden = new BaseState("Hidden", -1);
        public static BaseState Freezed = new BaseState("Freezed", 0);
        public static BaseState Live = new BaseState("Live", 10);
        public static BaseState LiveSimple = new BaseState("LiveSimple", 20);
    }
}
