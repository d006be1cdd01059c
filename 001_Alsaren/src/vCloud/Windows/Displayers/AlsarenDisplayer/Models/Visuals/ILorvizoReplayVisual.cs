/*
 * Replay visual contract over a frame range: a settable current index alongside read-only start
 * and end indices, an image lookup by frame type that also returns the frame rate, and state
 * changes.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.vCloud.Common.Vid2;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
    public interface ILorvizoReplayVisual : ISpecialReplayVisual, IReplayVisual, IVisual
    {
        int CurrentFrameIndex { get; set; }
        int StartFrameIndex { get; }
        int EndFrameIndex { get; }

        AlsarenImage GetImage(FrameType frameType, out double framerate);
        void SetFrame(FrameType frameType, int frameIndex);
        void ChangeState(Alsaren.Models.Base.BaseState visualState);
    }
}
