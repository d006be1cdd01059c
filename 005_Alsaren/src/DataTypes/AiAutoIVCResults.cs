/*
 * Bundles one AI auto-IVC result: a score, the upper and lower measurement marks, the recognized
 * objects with their contours, and an inner diameter. Every value is set by the constructor, and
 * only InnerDiameter can be changed afterwards.
 */
namespace Alsaren.DataTypes
{
    /// <summary>
    /// Ai-AutoIVC计算结果 ,包含测量辅助标记【IVC上下界坐标【取样线上下坐标】】以及识别出来的目标
    /// </summary>
    public class AiAutoIVCResults
    {
        public AiAutoIVCResults(float score, AiIVCMeasureMarks measureMarks, AiIVCRecognizedObjectInfo[] recognizedObjects, float innerDiameter)
        {
            Score = score;
            MeasureMarks = measureMarks;
            RecognizedObjects = recognizedObjects;
            InnerDiameter = innerDiameter;
        }
        /// <summary>
        /// Read-only, so the score stays as passed to the constructor.
        /// </summary>
        public float Score { get; }

        /// <summary>
        /// Ai-AutoIVC测量辅助标记信息
        /// </summary>
        public AiIVCMeasureMarks MeasureMarks { get; }

        /// <summary>
        /// 内径直径
        /// </summary>
        public float InnerDiameter { get; set; }

        /// <summary>
        /// 识别结果信息
        /// </summary>
        public AiIVCRecognizedObjectInfo[] RecognizedObjects { get; }
    }
}
