/*
 * Describes one object the AI recognized: its type, confidence and contour points, all fixed at
 * construction. The contour array is stored by reference, so a caller that later changes that
 * array also changes this object's contour.
 */
using Alsaren.Infrastructure;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// AI-识别出来的目标信息
    /// </summary>
    public class AiIVCRecognizedObjectInfo
    {
        public AiIVCRecognizedObjectInfo(AiEnumIVCType type, float confidence, DPoint[] contour)
        {
            Type = type;
            Confidence = confidence;
            Contour = contour;
        }
        /// <summary>
        /// 目标类型
        /// </summary>
        public AiEnumIVCType Type { get; }

        /// <summary>
        /// AI识别的置信度
        /// </summary>
        public float Confidence { get; }

        /// <summary>
        /// 识别物体轮廓点
        /// </summary>
        public DPoint[] Contour { get; }
    }
}
