// Written for the build: declared nowhere in the sources. The states of the measure service
// (MeasureServiceImpl.State and its StateChanged), like ItemStates for the items.
using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule
{
    public static class MeasurementStatus
    {
        public static readonly BaseState Idle = new BaseState("Idle", 0);

        public static readonly BaseState Running = new BaseState("Running", 1 << 0);

        public static readonly BaseState Pause = new BaseState("Pause", 1 << 1);

        public static readonly BaseState PauseWithClipImage = new BaseState("PauseWithClipImage", 1 << 2);

        public static readonly BaseState PauseWithUI = new BaseState("PauseWithUI", 1 << 3);

        public static readonly BaseState ChangingFrame = new BaseState("ChangingFrame", 1 << 4);

        public static readonly BaseState ViewResult = new BaseState("ViewResult", 1 << 5);

        public static readonly BaseState Retain = new BaseState("Retain", 1 << 6);

        public static readonly BaseState RetainByEfwDependsOnly = new BaseState("RetainByEfwDependsOnly", 1 << 7);
    }
}
