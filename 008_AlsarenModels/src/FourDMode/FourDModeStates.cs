/*
 * Declares the named, numbered states used by the 4D, 3D and STIC modes as static BaseState
 * objects. Some states are shared rather than created: ThreeDModeStates.Pre3D is the object
 * FourDModeStates.Pre4D, and SticModeStates.PreStic, InProgressStic and RenderStic are the 3D
 * objects. A check against one of these shared states therefore also matches its counterparts in
 * the other modes. Numbers 2 to 12 are also used by the 3D and STIC states, while the 4D states
 * use 10 and 21 to 32.
 */
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.FourDMode
{
    /// <summary>
    ///     Defines states of <see cref="IMode" /> in <see cref="ModeIds.FourD" />
    /// </summary>
    public class FourDModeStates
    {
        /// <summary>
        /// The display name is "Pre34D", not the field name, and this same object also serves as
        /// Pre3D and PreStic.
        /// </summary>
        public static BaseState Pre4D = new BaseState("Pre34D",               1);
        public static BaseState Live4D = new BaseState(nameof(Live4D),        10);
        public static BaseState Render4D = new BaseState(nameof(Render4D),    21);
        public static BaseState Multicut4D = new BaseState(nameof(Multicut4D),23);
        public static BaseState SRV = new BaseState(nameof(SRV),              25);
        public static BaseState Pre34DLoaded = new BaseState("Pre34DLoaded",  31);
        public static BaseState Render34DLoaded = new BaseState("Render34DLoaded",32);
    }

    /// <summary>
    ///     Defines states of <see cref="IMode" /> in <see cref="ModeIds.ThreeD" />
    /// </summary>
    public class ThreeDModeStates
    {
        public static BaseState None = new BaseState(nameof(None),             0);
        /// <summary>
        /// The same object as Pre4D, so the 3D and 4D pre states are identical.
        /// </summary>
        public static BaseState Pre3D = FourDModeStates.Pre4D;
        public static BaseState InProgress3D = new BaseState(nameof(InProgress3D),  2);
        public static BaseState Render3D = new BaseState(nameof(Render3D),          3);
        public static BaseState Multicut3D = new BaseState(nameof(Multicut3D),      4);
        public static BaseState Srv3D = new BaseState(nameof(Srv3D),                6);
        public static BaseState FreeView = new BaseState(nameof(FreeView),          8);
        public static BaseState MagicCut = new BaseState(nameof(MagicCut),          9);
        public static BaseState Vocal = new BaseState(nameof(Vocal),                12);
    }

    public class SticModeStates
    {
        public static BaseState None = new BaseState(nameof(None),                 0);
        /// <summary>
        /// These three reuse the 3D objects, so checking for Render3D also matches RenderStic.
        /// </summary>
        public static BaseState PreStic = ThreeDModeStates.Pre3D;
        public static BaseState InProgressStic = ThreeDModeStates.InProgress3D;
        public static BaseState RenderStic = ThreeDModeStates.Render3D;
        public static BaseState MprStic = new BaseState("MprStic", 11);
    }
}
