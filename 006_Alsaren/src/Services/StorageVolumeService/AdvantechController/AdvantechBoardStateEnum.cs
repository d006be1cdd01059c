/*
 * Lifecycle states of a board controller: uninitialized is 0, initialized is 1 and destroyed is 2.
 */
#region Using directives


#endregion

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    public enum AdvantechBoardStateEnum
    {
        UnInitialized   = 0,
        Initialized     =1,
        Destroyed       = 2
    }
}
