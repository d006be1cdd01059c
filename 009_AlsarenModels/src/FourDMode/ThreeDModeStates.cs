/*
 * Defines the 3D mode states as shared BaseState objects, each holding a name and a numeric value.
 * Flow3DModeStates and SticModeStates alias several of these fields, so a state compared by
 * reference matches across those classes.
 */
using Alsaren.Models.Base;

namespace Alsaren.Models.FourDMode
{
    public class ThreeDModeStates
    {
        public ThreeDModeStates() 
        {  }

        public static BaseState None = new BaseState("None", 0);
        /// <summary>
        /// This is an alias, not a new state: Pre3D and FourDModeStates.Pre4D are one object named
        /// "Pre34D" with value 1. Reading this field first runs the FourDModeStates static
        /// initialisers.
        /// </summary>
        public static BaseState Pre3D = FourDModeStates.Pre4D;
        public static BaseState InProgress3D = new BaseState(nameof(InProgress3D), 2);
        public static BaseState Render3D = new BaseState(nameof(Render3D), 3);
        public static BaseState Multicut3D = new BaseState(nameof(Multicut3D), 4);
        public static BaseState Srv3D = new BaseState(nameof(Srv3D), 6);
        public static BaseState FreeView = new BaseState(nameof(FreeView), 8);
        public static BaseState MagicCut = new BaseState(nameof(MagicCut), 9);
        public static BaseState Vocal = new BaseState(nameof(Vocal), 12);
        /// <summary>
        /// Sub-states take their parent's value times 100 plus a running index. Vocal is 12, so its
        /// sub-states are 1201 to 1203; Follicle3D (15) and MoreRender (13) follow the same scheme.
        /// </summary>
        public static BaseState VocalDefine = new BaseState(nameof(VocalDefine), 1201);
        public static BaseState VocalEdit = new BaseState(nameof(VocalEdit), 1202);
        public static BaseState VocalDone = new BaseState(nameof(VocalDone), 1203);
        public static BaseState Follicle3D = new BaseState(nameof(Follicle3D), 15);
        public static BaseState Follicle3DPre = new BaseState(nameof(Follicle3DPre), 1501);
        public static BaseState Follicle3DInprogressing = new BaseState(nameof(Follicle3DInprogressing), 1502);
        public static BaseState Follicle3DDone = new BaseState(nameof(Follicle3DDone), 1503);
        public static BaseState NicheView = new BaseState(nameof(NicheView), 16);
        /// <summary>
        /// The state name "Endoscope3D" differs from the field name, so name lookups must use the
        /// string, not the field name.
        /// </summary>
        public static BaseState Endoscope3DView = new BaseState("Endoscope3D", 17);
        public static BaseState MoreRender = new BaseState("MoreRender", 13);
        public static BaseState MoreRenderDetail = new BaseState("MoreRenderDetail", 1301);
    }
}
