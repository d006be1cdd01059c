/*
 * Data shapes for strain analysis results. SrReportInfo is a serializable report that keeps one
 * SrResultInfo per parameter type alongside report-wide values. SrResultInfo holds peak values and
 * their times and has a field-by-field Clone. SegmentInfo, KeyNodeInfo and VecPoint are
 * public-field structs of floats; SegmentInfo refers to its key nodes only through a raw pointer,
 * and the point structs offer averaging and in-place scaling to a viewport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using NativeArrayUtility = Alsaren.DataManager.Utilities.NativeArray;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// 解析报告数据信息结构类
    /// </summary>
    [Serializable]
    public class SrReportInfo
    {
        /// <summary>
        /// 视图类型
        /// </summary>
        public SrViewType ViewType { get; set; }

        /// <summary>
        /// 存储所有结果
        /// </summary>
        public Dictionary<StrainRateParamType, SrResultInfo> Results { get; private set; }

        /// <summary>
        /// 是否已设置P波
        /// </summary>
        public bool HasSetPWave { get; set; }

        /// <summary>
        /// 心房+心室应变律，矢量求和应变峰值
        /// </summary>
        public double LASr { get; set; }

        /// <summary>
        /// 心房,心室矢量求导最大值
        /// </summary>
        public double LAScd { get; set; }

        /// <summary>
        /// 心房，心室矢量求导最大时对应的时间
        /// </summary>
        public double LASct { get; set; }

        /// <summary>
        /// 心房，心室个体切向应变最大峰值
        /// </summary>
        public double PALS { get; set; }

        /// <summary>
        /// 心室心房个体径向应变最大峰值
        /// </summary>
        public double PACS { get; set; }

        /// <summary>
        /// 同步指数
        /// </summary>
        public double CSI { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public SrReportInfo()
        {
            // The dictionary is created once here and its setter is private, so the same instance
            // lives as long as the report and AddResult always writes into it.
            Results = new Dictionary<StrainRateParamType, SrResultInfo>();
        }

        public void  AddResult(StrainRateParamType param, SrResultInfo result)
        {
            // Adding a type that is already present replaces its result instead of throwing, so
            // the last call for each parameter type wins; a null result is stored like any other.
            if (Results.ContainsKey(param))
                Results[param] = result;
            else
                Results.Add(param, result);
        }
    }



    /// <summary>
    /// Fields are public and in a fixed order, and a C# struct defaults to sequential layout, so
    /// reordering or inserting fields changes its memory shape.
    /// </summary>
    public struct SegmentInfo
    {
        public int SegID;
        public int SegNoPts;
        /// <summary>
        /// Holds only an address; nothing here allocates, frees or counts the key nodes it points
        /// to.
        /// </summary>
        public IntPtr KeyNodeInfoPtr;
        public float SegStrainL;
        public float SegStrainRateL;
        public float SegStrainR;
        public float SegStrainRateR;
        public float SegStrainC;
        public float SegStrainRateC;

        public float SegVelocityT;
        public float SegVelocityR;
        public float SegDisplacementT;
        public float SegDisplacementR;

        /// <summary>
        /// Init sets only the pointer, and every other field keeps its value, which is zero on a
        /// freshly created struct. As a struct method, it changes only the copy it is called on.
        /// </summary>
        public void Init(IntPtr keyNodeInfoPtr)
        {
            this.KeyNodeInfoPtr = keyNodeInfoPtr;
        }
    }

    public struct KeyNodeInfo
    {
        public VecPoint EndoPoint;
        public VecPoint MyoPoint;
        public VecPoint EpiPoint;
        public float LocStrainL;

        public float LocStrainRateL;

        public float LocStrainR;

        public float LocStrainRateR;

        public float LocStrainC;

        public float LocStrainRateC;

        public float VelTangent;
        public float VelRadial;
        public float DisplacementTangent;
        public float DisplacementRadial;

        public static KeyNodeInfo Average(KeyNodeInfo left, KeyNodeInfo right)
        {
            // Only the three points are averaged; every strain, strain rate, velocity and
            // displacement field of the result is left at zero.
            return new KeyNodeInfo
            {
                EndoPoint = VecPoint.Average(left.EndoPoint, right.EndoPoint),
                MyoPoint = VecPoint.Average(left.MyoPoint, right.MyoPoint),
                EpiPoint = VecPoint.Average(left.EpiPoint, right.EpiPoint),
            };
        }

        /// <summary>
        /// Copies all thirteen fields, so the result matches the source field for field.
        /// </summary>
        public KeyNodeInfo(KeyNodeInfo keyNode)
        {
            EndoPoint = keyNode.EndoPoint;
            MyoPoint = keyNode.MyoPoint;
            EpiPoint = keyNode.EpiPoint;
            LocStrainL = keyNode.LocStrainL;
            LocStrainC = keyNode.LocStrainC;
            LocStrainR = keyNode.LocStrainR;
            LocStrainRateC = keyNode.LocStrainRateC;
            LocStrainRateL = keyNode.LocStrainRateL;
            LocStrainRateR = keyNode.LocStrainRateR;
            VelTangent = keyNode.VelTangent;
            VelRadial = keyNode.VelRadial;
            DisplacementTangent = keyNode.DisplacementTangent;
            DisplacementRadial = keyNode.DisplacementRadial;
        }
    }

    public struct VecPoint
    {
        //X轴坐标
        public float X;

        //y轴坐标
        public float Y;

        //X轴位置变化量
        public float Dx;

        //Y轴位置变化量
        public float Dy;

        public static VecPoint Average(VecPoint left, VecPoint right)
        {
            // Each component is the plain mean: (2, 4, 0, 1) and (4, 8, 2, 3) give (3, 6, 1, 2).
            return new VecPoint
            {
                X = (left.X + right.X)/2,
                Y = (left.Y + right.Y)/2,
                Dx = (left.Dx + right.Dx)/2,
                Dy = (left.Dy + right.Dy)/2,                
            };
        }

        /// <summary>
        /// 将节点坐标标准化
        /// </summary>
        /// <param name="vecPoint"></param>
        /// <param name="viewPort"></param>
        public static void Normalize(ref VecPoint vecPoint, IntRect viewPort)
        {
            // Scales the point through the ref parameter instead of returning a new one. X and Dx
            // are divided by the width and Y and Dy by the height, without subtracting the
            // viewport's X or Y, so a 200 × 100 viewport turns (50, 25, 10, 5) into (0.25, 0.25,
            // 0.05, 0.05).
            vecPoint.X /= viewPort.Width;
            vecPoint.Y /= viewPort.Height;
            vecPoint.Dx /= viewPort.Width;
            vecPoint.Dy /= viewPort.Height;
        }
    }

        /// <summary>
        /// 解析结果信息
        /// </summary>
        [Serializable]
    public class SrResultInfo
    {
        /// <summary>
        /// 峰值时刻
        /// </summary>
        public double PeakTime { get; set; }

        /// <summary>
        /// 波峰时刻(最大值)
        /// </summary>
        public double WavePeakTime { get; set; }

        /// <summary>
        /// 峰值
        /// </summary>
        public double PeakValue { get; set; }

        /// <summary>
        /// 后收缩期峰值应变(纵向、径向与切向应变)
        /// </summary>
        public double PostSystolicPeakStrain { get; set; }

        /// <summary>
        /// 后收缩期峰值时间
        /// </summary>
        public double Time2PostSystolicPeakStrain { get; set; }

        /// <summary>
        /// 收缩期峰值应变(纵向、径向与切向应变)
        /// </summary>
        public double PeakSystolicStrain { get; set; }

        /// <summary>
        /// 收缩期峰值时间
        /// </summary>
        public double Time2PeakSystolicStrain { get; set; }

        /// <summary>
        /// 收缩末期应变(纵向、径向与切向应变)
        /// </summary>
        public double EndSystolicStrain { get; set; }

        /// <summary>
        /// 收缩末期时间
        /// </summary>
        public double Time2EndSystolicStrain { get; set; }

        /// <summary>
        /// 收缩期峰值正应变
        /// </summary>
        public double PositivePeakSystolicStrain { get; set; }

        /// <summary>
        /// 收缩期峰值正应变时间
        /// </summary>
        public double Time2PositivePeakSystolicStrain { get; set; }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public SrResultInfo Clone()
        {
            // Copies all eleven properties into a new instance; since they are all doubles, the
            // copy shares nothing with the original.
            return new SrResultInfo()
            {
                PeakTime = PeakTime,
                PeakValue = PeakValue,
                WavePeakTime = WavePeakTime,
                PostSystolicPeakStrain = PostSystolicPeakStrain,
                Time2PostSystolicPeakStrain = Time2PostSystolicPeakStrain,
                PeakSystolicStrain = PeakSystolicStrain,
                Time2PeakSystolicStrain = Time2PeakSystolicStrain,
                EndSystolicStrain = EndSystolicStrain,
                Time2EndSystolicStrain = Time2EndSystolicStrain,
                PositivePeakSystolicStrain = PositivePeakSystolicStrain,
                Time2PositivePeakSystolicStrain = Time2PositivePeakSystolicStrain
            };
        }
    }
}
