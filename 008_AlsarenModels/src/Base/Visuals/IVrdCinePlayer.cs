/*
 * Extends ICinePlayer with a frame-interval lookup and a visitor factory, both over a start-to-end
 * time range.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface IVrdCinePlayer : ICinePlayer
    {
        int GetFrameInterval(double startTime, double endTime);
        ICineVisitor CreateCineVisitor(double startTime, double endTime, double frameRate, BaseState baseState);
    }
}
