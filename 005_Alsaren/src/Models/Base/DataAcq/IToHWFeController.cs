/*
 * Starts and stops the FE, with FeStarted exposing whether it is running.
 */
namespace Alsaren.Models.Base.DataAcq
{
    public interface IToHWFeController
    {
        void                 StartFE();

        void                 StopFE();

        bool                 FeStarted { get; }
    }
}
