/*
 * 4D mode capability with an Auto4DVolume flag and a FourDState. Its cine visitor factory takes a
 * player, a start and end time, a frame rate and a state.
 */
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
    public interface I4D
    {
        bool Auto4DVolume { get; }

        BaseState FourDState { get; }

        ICineVisitor CreateCineVisitor(IVrdCinePlayer cinePlayer, double startTime, double endTime, double frameRate, BaseState visualState);
    }
}
