// Stands in for the Enjoyor hospital information system client (EnjoyorMedi and its patient
// record BingRenXX). Only the members the bar-code handler calls are here. No hospital system is
// reachable from this stand-in, so every look-up answers as the system does for a failed query:
// AppCode 2 with the reason in OutBuffer.
using System;

namespace Enjoyor
{
    public class EnjoyorMedi
    {
        public BingRenXX Get_BingRenXX(long code)
        {
            return new BingRenXX
            {
                AppCode = 2, // a failed query
                OutBuffer = string.Format("No hospital information system is connected; patient {0} not retrieved.", code)
            };
        }
    }

    /// <summary>
    /// A patient record of the hospital system (pinyin field names as the system gives them).
    /// </summary>
    public class BingRenXX
    {
        public int AppCode { get; set; }
        public string OutBuffer { get; set; }
        /// <summary>Birth date as yyyymmdd.</summary>
        public int ChuShengRQ { get; set; }
        /// <summary>Time the request was made.</summary>
        public DateTime KaiDanRQ { get; set; }
        /// <summary>1 male, 2 female, 9 unknown.</summary>
        public int XingBie { get; set; }
        public long BingRenID { get; set; }
        public string BingRenXM { get; set; }
        public long XiangMuLY { get; set; }
        public long KaiDanYS { get; set; }
        public string KaiDanYSXM { get; set; }
        public long XiangMuBH { get; set; }
        public string XiangMuMC { get; set; }
        public long JieZhenID { get; set; }
    }
}
