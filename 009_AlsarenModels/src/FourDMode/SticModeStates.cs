using Alsaren.Models.Base;

namespace Alsaren.Models.FourDMode
{
    /// <summary>
    /// STIC defines only None itself. Its other states are the 3D state instances, so a STIC state
    /// equals the 3D state with the same meaning.
    /// </summary>
    public class SticModeStates
    {
        public SticModeStates() 
        {  }

        public static BaseState None = new BaseState("None", 0);
        public static BaseState PreStic = ThreeDModeStates.Pre3D;
        public static BaseState InProgressStic = ThreeDModeStates.InProgress3D;
        public static BaseState RenderStic = ThreeDModeStates.Render3D;
        // The STIC MPR state, as the callers of 008's copy of this class name it.
        public static BaseState MprStic = new BaseState("MprStic", 11);
    }
}
