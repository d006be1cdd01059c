/*
 * Exposes the 3D flow mode states as aliases. The first four reuse the ThreeDModeStates instances
 * and the two loaded states reuse the FourDModeStates instances, so the same object stands for the
 * same state in each class.
 */
using Alsaren.Models.Base;

namespace Alsaren.Models.FourDMode
{
    public class Flow3DModeStates
    {
        public Flow3DModeStates() 
        {  }

        public static BaseState None = ThreeDModeStates.None;
        public static BaseState Pre3D = ThreeDModeStates.Pre3D;
        public static BaseState InProgress3D = ThreeDModeStates.InProgress3D;
        public static BaseState Render3D = ThreeDModeStates.Render3D;
        public static BaseState Pre3DLoaded = FourDModeStates.Pre34DLoaded;
        public static BaseState Render3DLoaded = FourDModeStates.Render34DLoaded;
    }
}
