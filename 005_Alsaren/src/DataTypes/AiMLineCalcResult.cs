/*
 * Result of an AI M-line calculation: score, recognized section type and up/down mark points, plus
 * the frame time and beam position it belongs to. All properties have setters, so the constructor
 * only supplies starting values.
 */
using Alsaren.Infrastructure;

namespace Alsaren.DataTypes
{
    public class AiMLineCalcResult
    {
        public float BeamPosition { get; set; }

        public float FrameTime { get; set; }

        /// <summary>
        /// AI识别的置信度
        /// </summary>
        public float Score { get; set; }

        /// <summary>
        /// 识别出的部位
        /// </summary>
        public AiEnumVHSectionType SectionType { get; set; }

        /// <summary>
        /// AI识别辅助标记信息
        /// </summary>
        public AiVHMLineMeasureInfos MeasureMarks { get; set; }

        /// <summary>
        /// frameTime comes before beamPosition here, and both are floats, so swapped arguments
        /// still compile.
        /// </summary>
        public AiMLineCalcResult(float score, AiEnumVHSectionType sectionType, AiVHMLineMeasureInfos measureMarks, float frameTime, float beamPosition)
        {
            Score = score;
            SectionType = sectionType;
            MeasureMarks = measureMarks;
            FrameTime = frameTime;
            BeamPosition = beamPosition;
        }
    }
}
