/*
 * A frame handle that stores no image of its own: Update pulls the image for its FrameType from
 * the shared visual and copies its index and a derived timestamp, while SetFrameIndex pushes an
 * index to the visual and then reads it back. The frame type chooses which slot of the visual the
 * frame reads and writes, and it can be changed after construction.
 */
using System;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
    public class LorvizoFrame : FrameBase, ILorvizoFrame
    {
        private readonly ILorvizoReplayVisual _visual;

        public LorvizoFrame(ILorvizoReplayVisual visual, FrameType frameType) : base(frameType)
        {
            _visual = visual;
        }

        public override void Update()
        {
            double refreshRate = 0;
            var image = _visual.GetImage(FrameType, out refreshRate);
            // When the visual returns no image, Index and Timestamp keep their earlier values.
            if (image != null)
            {
                Index = image.Index;

                if (refreshRate > 0)
                {
                    // Index 0 gets timestamp 0; any later index uses Index / rate, e.g.
                    // index 9 at 30 Hz gives 0.3 s.
                    if (Index > 0)
                        Timestamp = Index / refreshRate;
                    else // (Index == 0)
                        Timestamp = 0;
                }
            }
        }

        public void SetFrameIndex(int index)
        {
            // Start, end and max frames are read-only here, so only current and customized frames
            // can be moved.
            if (FrameType == FrameType.StartFrame || FrameType == FrameType.EndFrame ||
                FrameType == FrameType.MaxFrame)
            {
                throw new InvalidOperationException($"{FrameType} doesn't support set index.");
            }

            _visual.SetFrame(FrameType, index);
            // Reading back makes Index hold whatever index the visual actually kept.
            Update();
        }

        public void SetFrameType(FrameType frameType) => FrameType = frameType;

        /// <summary>
        /// The clone shares the same visual and frame type.
        /// </summary>
        public override IFrame Clone() => new LorvizoFrame(_visual, FrameType)
        {
            Index = Index, 
            Timestamp = Timestamp
        };
    }
}
