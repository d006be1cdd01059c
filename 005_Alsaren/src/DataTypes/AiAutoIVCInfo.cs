/*
 * Plain data holders for automatic IVC results, with no behavior of their own. AiAutoIVCCurveInfos
 * gathers one CurrentPointInfo, a results dictionary keyed by a double, and a list of cycle infos.
 * CurrentPointInfo in turn carries its own CycleList of RespiratoryCycles and its own
 * BestCycleIndex. No constructor or initializer creates the lists or the dictionary, so they stay
 * null until a caller assigns them. CurrentPointInfo and RespiratoryCycles are marked
 * Serializable; AiAutoIVCCurveInfos is not.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.DataTypes
{
    public class AiAutoIVCCurveInfos
    {
        /// <summary>
        /// A public field, while every other member in these classes is an auto-property, so code
        /// that reflects over properties only will not see it.
        /// </summary>
        public CurrentPointInfo CurrentPoint;

        public Dictionary<double, AiAutoIVCResults> ResultsPerImage { get; set; }
        public int BestCycleIndex { get; set; }

        public List<AiIVCCycleInfos> RespiratoryCycles { get; set; }
    }
    
    [Serializable]
    public class CurrentPointInfo 
    {
        public float BaseLine { get; set; }
        public int FrameIndex { get; set; } 
        public double FrameTimeValue { get; set; }

        public double ExpiratoryTimeStamp { get; set; }

        public float ExpiratoryDistance { get; set; }

        public double InspiratoryTimeStamp { get; set; }

        public float InspiratoryDistance { get; set; }

        public double InnerDiameter { get; set; }

        public float Score { get; set; }

        public float Ci { get; set; }

        public float Di { get; set; }

        public List<DPoint> CurveLinePoints { get; set; }

        public DPoint UpSidePoint { get; set; }

        public DPoint DownSidePoint { get; set; }

        public List<RespiratoryCycles> CycleList { get; set; }

        public int BestCycleIndex { get; set; }
    }

    [Serializable]
    public class RespiratoryCycles
    {
        public double StartTimeStamp { get; set; } 

        public DPoint StartPoint { get; set; }

        public double EndTimeStamp { get; set; }

        public DPoint EndPoint { get; set; }

        public double ExpiratoryTimeStamp { get; set; }

        /// <summary>
        /// Distances here are double, but CurrentPointInfo stores them as float, so copying a
        /// cycle's distance into the current point needs an explicit cast.
        /// </summary>
        public double ExpiratoryDistance { get; set; }

        public DPoint ExpiratoryPoint { get; set; }

        public double InspiratoryTimeStamp { get; set; }

        public double InspiratoryDistance { get; set; }

        public DPoint InspiratoryPoint { get; set; }
    }
}
