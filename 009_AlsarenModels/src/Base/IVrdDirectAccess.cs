using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 获取VRD系统参数信息
    /// </summary>
    public interface IVrdDirectAccess
    {
        /// <summary>
        /// 获取当前深度值
        /// </summary>
        double GetCurrentDepth(IMode tissue);

        /// <summary>
        /// 获取指定模式下实际深度下的图像线阵探头的实际分辨率，然呢过探头的半径比较大，所以frameTW不是常量
        /// </summary>
        double GetLinearProbeWidth(IMode tissue);

        /// <summary>
        /// 获取当前凸阵图像几何信息，单位：米
        /// </summary>
        ConvexImageGeometry GetConvexImageGeometry(IMode tissue);
    }
}
