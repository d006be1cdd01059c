/*
 * Defines the 4D mode states as shared BaseState objects, each holding a name and a numeric value.
 * ThreeDModeStates and Flow3DModeStates reuse some of these objects instead of building their own.
 */
using Alsaren.Models.Base;

namespace Alsaren.Models.FourDMode
{
    public class FourDModeStates
    {
        public FourDModeStates() 
        {  }

        /// <summary>
        /// The name here is "Pre34D", not the field name, because ThreeDModeStates.Pre3D is this
        /// same object and stands for both states.
        /// </summary>
        public static BaseState Pre4D = new BaseState("Pre34D", 1);
        public static BaseState Live4D = new BaseState(nameof(Live4D), 10);
        public static BaseState Render4D = new BaseState(nameof(Render4D), 21);
        public static BaseState Multicut4D = new BaseState(nameof(Multicut4D), 23);
        public static BaseState SRV = new BaseState(nameof(SRV), 25);
        public static BaseState Pre34DLoaded = new BaseState(nameof(Pre34DLoaded), 31);
        public static BaseState Render34DLoaded = new BaseState(nameof(Render34DLoaded), 32);

    }
 }
