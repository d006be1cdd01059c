/*
 * Lazily created singleton that the Lorvizo linear TView and time-motion coordinates pass to their
 * base constructors. Its GetContext throws NotSupportedException for every type and area.
 */
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using System;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates
{
    /// <summary>
    /// 物理坐标系统工厂
    /// </summary>
    public class LorvizoPhysicalCoordinateFactory : IPhysicalCoordinateFactory
    {
        /// <summary>
        /// 单例实现
        /// </summary>
        private static LorvizoPhysicalCoordinateFactory _instance;

        /// <summary>
        /// Private, so Instance is the only way to get one.
        /// </summary>
        private LorvizoPhysicalCoordinateFactory()
        {
        }


        public IDownloadContext GetContext(CoordinateContextType type, IVisualArea area)
        {
            throw new NotSupportedException();
        }

        public static IPhysicalCoordinateFactory Instance => _instance ?? (_instance = new LorvizoPhysicalCoordinateFactory());
    }
}
