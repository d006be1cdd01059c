using System;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: a visual that replays a stored image (the scan image makes it,
    /// CreateReplayVisual, for each area of a clip it replays). It holds the image's file, id and
    /// exam and is frozen on it; decoding the frames is the image engine's, not in the sources.
    /// </summary>
    public class ReplayVisual : VisualBase, IReplayVisual
    {
        public ReplayVisual(IProbeManager probeManager)
            : base(probeManager)
        {
            _state = VisualStates.FreezedSingle;
        }

        public DateTime ImageFirstRunTimestamp { get; private set; }

        public IVisual CopiedSource { get; private set; }

        public string ClipImageId { get; private set; }

        public string ImageFilePath { get; private set; }

        /// <summary>
        /// Replays what the source shows: its probe and exam, and its adorners when asked.
        /// </summary>
        public void CopyRecord(IVisual source, bool lastSeconds, bool copyAdorners = false, double srcCineTime = -1)
        {
            CopiedSource = source;
            SetProbe(source.Probe);
            ExamInfo = source.ExamInfo;
            UpdateAssociateExam(source.Exam);
            if (copyAdorners)
            {
                Adorners.AddRange(source.Adorners);
            }
            ImageFirstRunTimestamp = DateTime.Now;
        }

        /// <summary>
        /// Replays the stored image of the file; false when there is no such file.
        /// </summary>
        public bool SetRecord(string id, string fileName, IExamInfo exam)
        {
            if (!AlsarenFile.Exists(fileName))
            {
                Logger.WriteLineError("No image to replay at {0}", fileName);
                return false;
            }
            ClipImageId = id;
            ImageFilePath = fileName;
            ExamInfo = exam;
            ImageFirstRunTimestamp = DateTime.Now;
            ForceChangeState(VisualStates.FreezedSingle);
            return true;
        }

        protected override void ForceChangeState(BaseState newState, bool flushMemory = true)
        {
            _state = newState;
            OnStateChanged();
        }
    }
}
