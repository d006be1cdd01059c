/*
 * Result and parameter shapes for URM measurements. URMMeasureDataOutput gathers a success flag, a
 * scalar result, curve and endpoint point lists, one result struct each for density, velocity and
 * vessel measures, and perfusion image data with its bounds. Its constructor gives every member a
 * non-null starting value. URMRoiMeasureParam passes an ROI as a raw point pointer with a count,
 * and URMVideoTemp describes a video's frame count, size and native data.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// Twenty-one doubles in three groups of seven: one group for the whole ROI and one each for
    /// outside and inside the shell. Each group follows the same order of density, fractal
    /// dimension, maximum, minimum, mean, variance and area.
    /// </summary>
    [Serializable]
    public struct URMDenMeasureResult
    {
        //测量ROI
        //密度    

        public double RoiDen { get; set; }

        //分形维度

        public double RoiFractalDim { get; set; }

        //最大灰度均值

        public double MaxDensity { get; set; }

        //最小灰度均值

        public double MinDensity { get; set; }

        //平均值

        public double MeanDensity { get; set; }

        //方差

        public double VarianceDensity { get; set; }

        //感兴趣区域面积

        public double RoiArea { get; set; }

        // 血流量结果
        //壳外ROI
        //密度
        public double OutRoiDen { get; set; }

        //分形维度

        public double OutRoiFractalDim { get; set; }

        //最大灰度均值

        public double OutMaxDensity { get; set; }

        //最小灰度均值

        public double OutMinDensity { get; set; }

        //平均值

        public double OutMeanDensity { get; set; }

        //方差

        public double OutVarianceDensity { get; set; }

        //感兴趣区域面积

        public double OutRoiArea { get; set; }

        //壳内ROI
        //密度
        public double InRoiDen { get; set; }

        //分形维度

        public double InRoiFractalDim { get; set; }

        //最大灰度均值

        public double InMaxDensity { get; set; }

        //最小灰度均值

        public double InMinDensity { get; set; }

        //平均值

        public double InMeanDensity { get; set; }

        //方差

        public double InVarianceDensity { get; set; }

        //感兴趣区域面积

        public double InRoiArea { get; set; }
    }

    /// <summary>
    /// Fifteen doubles in three groups of five, for the whole ROI, outside the shell and inside the
    /// shell: maximum, minimum, mean, variance and area.
    /// </summary>
    [Serializable]
    public struct URMVelMeasureResult
    {
        //最大速度值
        public double MaxVel { get; set; }

        //最小速度值
        public double MinVel { get; set; }

        //速度均值 
        public double MeanVel { get; set; }

        //方差
        public double VarianceVel { get; set; }

        //感兴趣区域面积
        public double RoiArea { get; set; }

        //壳外速度最大值
        public double OutMaxVel { get; set; }

        //壳外速度最小值
        public double OutMinVel { get; set; }

        //壳外速度均值 
        public double OutMeanVel { get; set; }

        //方差
        public double OutVarianceVel { get; set; }

        //壳外感兴趣区域面积
        public double OutRoiArea { get; set; }

        //壳内速度最大值
        public double InMaxVel { get; set; }

        //壳内速度最小值
        public double InMinVel { get; set; }

        //壳内速度均值 
        public double InMeanVel { get; set; }

        //方差
        public double InVarianceVel { get; set; }

        //壳内感兴趣区域面积
        public double InRoiArea { get; set; }
    }

    /// <summary>
    ///   血管参数测量结果
    /// </summary>
    [Serializable]
    public struct URMVessMeasureResult
    {
        //厚度相关参数

        /// 最大边缘距离值

        public double MaxVessDistance { get; set; }

        /// 最小边缘距离值

        public double MinVessDistance { get; set; }

        /// 边缘距离均值

        public double MeanVessDistacne { get; set; }

        /// 边缘距离的方差

        public double VarianceVessDistance { get; set; }

        /// 最大直径

        public double MaxVessDiameter { get; set; }

        /// 最小直径

        public double MinVessDiameter { get; set; }

        /// 平均直径

        public double MeanVessDiameter { get; set; }

        /// 直径变化方差

        public double VarianceVessDiameter { get; set; }

        /// 最大直径点的索引

        public int MaxPos { get; set; }

        /// 最小直径点的索引

        public int MinPos { get; set; }

        //血管数

        public int vesselCount { get; set; }
    }


    /// <summary>
    /// 血流量测量返回输出参数结构体
    /// </summary>
    public class URMMeasureDataOutput
    {
        /// <summary>
        /// 结果是否真确
        /// </summary>
        public bool ResultFlag
        {
            // Starts false, so a freshly built output reads as unsuccessful until a measurement
            // sets it.
            get;
            set;
        }

        //测量结果
        /// <summary>
        /// 测量结果：目前只有血流量测量使用
        /// </summary>
        public double ResultData
        {
            get;
            set;
        }

        /// <summary>
        /// 密度、血流速度曲线点PTR
        /// </summary>
        public List<DPoint> ResultDPoints
        {
            get;
            set;
        }

        //血流量密度测量返回结构
        /// <summary>
        /// 血流量密度测量结果
        /// </summary>
        public URMDenMeasureResult DenMeasureResult
        {
            // DenMeasureResult, VelMeasureResult and VessMeasureResult return struct copies, so
            // setting a member such as DenMeasureResult.RoiDen directly does not compile. Copy the
            // struct to a local, change it and assign it back.
            get;
            set;
        }

        //血流量速度测量
        /// <summary>
        /// 血流速度测量结果
        /// </summary>
        public URMVelMeasureResult VelMeasureResult
        {
            get;
            set;
        }

        //血管参数测量
        /// <summary>
        /// 血管参数测量结果
        /// </summary>
        public URMVessMeasureResult VessMeasureResult
        {
            get;
            set;
        }

        /// <summary>
        /// 内外径直线端点ptr
        /// </summary>
        public List<DPoint> OuterExterPoints
        {
            get;
            set;
        }

        /// <summary>
        /// 填充图像数据
        /// </summary>
        public NativeArray PerfusionImgData
        {
            get;
            set;
        }

        /// <summary>
        /// 灌注图像坐标系边界
        /// </summary>
        public DRect PerfusionScaleDRect
        {
            get;
            set;
        }

        /// <summary>
        /// 灌注图像坐标
        /// </summary>
        public IntRect PerfusionPiexlRect
        {
            get;
            set;
        }

        public URMMeasureDataOutput()
        {
            // Every struct result starts all zero, both point lists start empty, the rectangles
            // start at their defaults and the perfusion image starts as a NativeArray built from
            // 0L, so nothing is null before a measurement fills them in.
            ResultData = 0;
            ResultDPoints = new List<DPoint>();
            ResultFlag = false;
            DenMeasureResult = new URMDenMeasureResult();
            VelMeasureResult = new URMVelMeasureResult();
            VessMeasureResult = new URMVessMeasureResult();
            OuterExterPoints = new List<DPoint>();
            PerfusionImgData = new NativeArray(0L);
            PerfusionScaleDRect = new DRect();
            PerfusionPiexlRect = new IntRect();
        }
    }

    /// <summary>
    /// URM测量传入参数
    /// </summary>
    [Serializable]
    public struct URMRoiMeasureParam
    {
        /// <summary>
        /// 测量ROI指针
        /// </summary>
        public unsafe DPoint* PointsList
        {
            // Carries only an address and a count, not the points, so the DPoint memory must stay
            // allocated and unmoved for as long as the struct is in use. Reading or setting
            // PointsList needs an unsafe context.
            get;
            set;
        }

        /// <summary>
        /// ROI点数
        /// </summary>
        public int Pointscount
        {
            get;
            set;
        }

        /// <summary>
        /// ROI类型
        /// </summary>
        public URMROIType RoiType
        {
            get;
            set;
        }
    }

    /// <summary>
    /// URM视频相关信息
    /// </summary>
    public class URMVideoTemp
    {
        /// <summary>
        /// 视频帧数
        /// </summary>
        public int Frames
        {
            get;
            set;
        }

        /// <summary>
        /// 视频宽度
        /// </summary>
        public int Width
        {
            get;
            set;
        }

        /// <summary>
        /// 视频高度
        /// </summary>
        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// 视频指针
        /// </summary>
        public NativeArray DstArray
        {
            get;
            set;
        }

        /// <summary>
        /// URM视频信息初始化
        /// </summary>
        public URMVideoTemp()
        {
            // Only DstArray gets a starting value; Frames, Width and Height stay zero until set.
            DstArray = new NativeArray(0L);
        }
    }
}
