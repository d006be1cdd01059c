/*
 * A mutable input bag for a URM measurement. All members are plain auto-properties with no checks,
 * so any range rules belong to whoever reads them.
 */
using System.Collections.Generic;

namespace Alsaren.DataTypes
{
    public class URMMeasureDataInput
    {
        /// <summary>
        /// 显示类型
        /// </summary>
        public URMMeasureType urmMeasureType
        {
            get;
            set;
        }

        /// <summary>
        /// 窗口点位置(需标定)
        /// </summary>
        public List<DPoint> SrcDPoints
        {
            get;
            set;
        }

        /// <summary>
        /// 真实物理长度
        /// </summary>
        public double phywidth
        {
            get;
            set;
        }

        /// <summary>
        /// 预览取点数
        /// </summary>
        public int SamplingPoints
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

        /// <summary>
        /// 壳层宽度(单位mm)
        /// </summary>
        public double ShellWidth
        {
            get;
            set;
        }

        public bool RevertFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults are the URMDen measure type, an empty point list, zero width, sampling count
        /// and shell width, and RevertFlag false. RoiType is not set here, so it keeps its enum's
        /// zero value.
        /// </summary>
        public URMMeasureDataInput()
        {
            urmMeasureType = URMMeasureType.URMDen;
            SrcDPoints = new List<DPoint>();
            phywidth = 0;
            SamplingPoints = 0;
            ShellWidth = 0;
            RevertFlag = false;

        }
    }
}
