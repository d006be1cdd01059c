/*
 * Declares the 3D and 4D contract: two enums for states and modes, and an interface whose
 * FourDState is read-only and paired with FourDStateChanged, while settable flags and the build,
 * cancel and Rotate calls act on it.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces
{
    public enum FourDState
    {
        None,
        Pre3D,
        InProgress3D,
        Post3D,
        Multicut3D,
        Pre4D,
        Live4D,
        VolumeCine4D,
        Multicut4D,
        PreLiveMCut4D,
        LiveMCut4D,
        LiveMCut4DVolumeCine,
    }

    /// <summary>
    /// Values 0 to 4 are explicit, so they stay the same if members are reordered.
    /// </summary>
    public enum FourDModeEnum
    {
        None = 0,
        ThreeD = 1,
        FourD = 2,
        FourDLiveMCut = 3,
        FourDFCut = 4
    }

    public interface I3DManager
    {

        FourDState FourDState { get; }

        FourDModeEnum FourDMode { get; set; }

        bool Start4D { get; set; }

        bool Auto4DCine { get; set; }

        event EventHandler FourDStateChanged;

        void Start3DBuildRequest();

        bool MultiCut3D { get; set; }

        void Cancel3DBuild();

        bool MultiCut4D { get; set; }

        bool LiveMCut { get; set; }

        bool Rotate(int delta);

        bool NeedMouseMove { get; }
    }
}
