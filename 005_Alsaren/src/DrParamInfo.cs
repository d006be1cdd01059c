/*
 * Holds the contrast and dynamic-range curve settings and a flag that bypasses the compression
 * transform. Update copies every value from another instance into this one, so objects that hold a
 * reference to this instance see the new settings without being handed a new object.
 */
using System.Diagnostics.CodeAnalysis;

namespace Alsaren
{
    /// <summary>
    /// Carries eleven values and no logic besides Update. The contrast flag is stored as an int
    /// rather than a bool, and the shown code only copies it.
    /// </summary>
    public class DrParamInfo
    {
        /// <summary>
        /// 是否对比度
        /// </summary>
        public int IsContrastDR { get; set; }

        /// <summary>
        /// DYC调整参数 采用Pivot方式调整
        /// </summary>
        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double ContrastDycPivotPt { get; set; }

        /// <summary>
        /// DYC调整参数 采用Pivot方式调整
        /// </summary>
        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double ContrastDycPivotPtOut { get; set; }

        /// <summary>
        /// DYC调整参数 采用Pivot方式调整
        /// </summary>
        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double ContrastDycPivotPt2 { get; set; }

        /// <summary>
        /// DYC调整参数 采用Pivot方式调整
        /// </summary>
        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double ContrastDycCoeff { get; set; }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double ContrastDycThresh { get; set; }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double DycDesiredPivotValueD { get; set; }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double DycPivotOutValueD { get; set; }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double DycDesiredPivotValueE { get; set; }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public double DycPivotOutValueE { get; set; }

        /// <summary>
        /// 压缩变换旁路
        /// </summary>
        public bool Bypass { get; set; }


        /// <summary>
        /// Copies all eleven properties one by one from source, so after the call this instance
        /// matches source while keeping its own identity. The values have no dependencies on each
        /// other, so the order of the assignments does not matter. A null source throws
        /// NullReferenceException on the first read, before any value has changed.
        /// </summary>
        public void Update(DrParamInfo source)
        {
            ContrastDycPivotPt = source.ContrastDycPivotPt;
            ContrastDycPivotPtOut = source.ContrastDycPivotPtOut;
            ContrastDycPivotPt2 = source.ContrastDycPivotPt2;
            ContrastDycCoeff = source.ContrastDycCoeff;
            ContrastDycThresh = source.ContrastDycThresh;
            DycDesiredPivotValueD = source.DycDesiredPivotValueD;
            DycPivotOutValueD = source.DycPivotOutValueD;
            DycDesiredPivotValueE = source.DycDesiredPivotValueE;
            DycPivotOutValueE = source.DycPivotOutValueE;
            IsContrastDR = source.IsContrastDR;
            Bypass = source.Bypass;
        }
    }
}
