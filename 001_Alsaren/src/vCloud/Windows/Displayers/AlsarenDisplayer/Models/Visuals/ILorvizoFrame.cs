/*
 * Contract for a frame that can be given an index and a frame type.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
    public interface ILorvizoFrame
    {
        void SetFrameIndex(int index);
        void SetFrameType(FrameType frameType);
    }
}
