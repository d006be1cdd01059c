using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// Define all the possible states of BasicMeasureItem
    /// </summary>
    public static class ItemStates
    {
        /// <summary>
        /// Idle
        /// </summary>
        public static readonly BaseState Idle = new BaseState("Idle", 0);

        /// <summary>
        /// Initialized
        /// </summary>
        public static readonly BaseState Initialized = new BaseState("Initialized", 1 << 0);

        /// <summary>
        /// Waiting
        /// </summary>
        public static readonly BaseState Waiting = new BaseState("Waiting", 1 << 1);

        /// <summary>
        /// Run
        /// </summary>
        public static readonly BaseState Running = new BaseState("Running", 1 << 2);

        /// <summary>
        /// Done
        /// </summary>
        public static readonly BaseState Finished = new BaseState("Finished", 1 << 4);
    }
}
