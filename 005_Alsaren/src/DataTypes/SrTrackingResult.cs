/*
 * Holds the output of tracking: per-frame segment, Simpson volume and point data keyed by a double
 * time, plus float series for the whole sequence. Its constructor fills every member with an empty
 * dictionary or a zero-length array, so readers can enumerate without null checks. The remaining
 * types are flat records for volume, segment and Simpson results.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.DataTypes
{
    public class SrTrackingResult
    {
        /// <summary>
        /// A collection of segment info for each key frame
        /// </summary>
        public Dictionary<double, IReadableList<SrSegmentInfo>> TimeSegmentInfos { get; set; }
        /// <summary>
        /// Keys are double times compared exactly, so a lookup must use the same value that was
        /// stored, not a recomputed one.
        /// </summary>
        public Dictionary<double, SrSimpsonVolumeInfo> TimeSimpsonVolInfos { get; set; }
        public Dictionary<double, IReadableList<VecPoint>> VviPoints { get; set; }
        public IEnumerable<float> GlobalStrain { get; set; }

        public IEnumerable<float> StrainFw { get; set; }
        public IEnumerable<float> GlobalDisplacement { get; set; }        
        public IEnumerable<float> GlobalVelocity { get; set; }

        public SrTrackingResult()
        {
            TimeSegmentInfos = new Dictionary<double, IReadableList<SrSegmentInfo>>();
            TimeSimpsonVolInfos = new Dictionary<double, SrSimpsonVolumeInfo>();
            VviPoints = new Dictionary<double, IReadableList<VecPoint>>();
            GlobalStrain = new float[0];
            StrainFw = new float[0];
            GlobalDisplacement = new float[0];
            GlobalVelocity = new float[0];
        }
    }

    public struct SrSimpsonVolumeInfo
    {
        public float Length;
        public float Volume;
        /// <summary>
        /// The marshaller copies exactly 20 floats inline here; a default struct has a null array,
        /// so Init allocates the matching 20 elements.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20, ArraySubType = UnmanagedType.R4)]
        public float[] LayerDiameters;
        public float Differential;
        public float area;
        /// <summary>
        /// Init leaves Differential and area untouched.
        /// </summary>
        public void Init()
        {
            Length = 0;
            Volume = 0;
            LayerDiameters = new float[20];
        }
    }

    public class SrSimpsonResult
    {
        public float Edv { get; set; }
        public float Esv { get; set; }
        public float Ef { get; set; }
        public float Sv { get; set; }
        public float Fac { get; set; }
        public float Eda { get; set; }
        public float Esa { get; set; }
    }

    public class SrSegmentInfo
    {
        public List<KeyNodeInfo> KeyNodes { get; set; }
        public int Id { get; set; }
        public float StrainL { get; set; }
        public float StrainRateL { get; set; }
        public float StrainR { get; set; }
        public float StrainRateR { get; set; }
        public float StrainC { get; set; }
        public float StrainRateC { get; set; }

        /// <summary>
        /// These four are public fields, not properties, unlike the other members.
        /// </summary>
        public float VelocityT;
        public float VelocityR;
        public float DisplacementT;
        public float DisplacementR;

        public float Volume { get; set; }
        public float VolumeDifferential { get; set; }
        public float Area { get; set; }
    }

    public class SrSegmentResult
    {
        public int Id { get; set; }
        public float StrainL { get; set; }
        public float StrainRateL { get; set; }
        public float StrainR { get; set; }
        public float StrainRateR { get; set; }
        public float StrainC { get; set; }
        public float StrainRateC { get; set; }
        public float VelocityR { get; set; }
        public float DisplacementR { get; set; }
    }

    /// <summary>
    /// 解析结果
    /// </summary>
    public class SrSegmentResultInfo
    {
        /// <summary>
        /// 节段ID
        /// </summary>
        public int SegmentId { get; set; }

        /// <summary>
        /// 结果信息
        /// </summary>
        public SrResultInfo ResultInfo { get; private set; }

        /// <summary>
        /// Init
        /// </summary>
        public SrSegmentResultInfo()
        {
            // Starts with a fresh, all-zero result, so ResultInfo is never null through this
            // constructor.
            ResultInfo = new SrResultInfo();
        }

        /// <summary>
        /// Init
        /// </summary>
        public SrSegmentResultInfo(SrResultInfo result)
        {
            // Stores the given instance without copying, so changes made through either reference
            // are seen by both; pass SrResultInfo.Clone() to get an independent one. A null
            // argument is kept as null.
            this.ResultInfo = result;
        }
    }
}
