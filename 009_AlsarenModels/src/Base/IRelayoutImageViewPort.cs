/*
 * Supplies a viewport's area attribute and its integer rectangle for image relayout.
 */
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 重排图像时需要获取的视口信息
    /// </summary>
    public interface IRelayoutImageViewPort
    {
        VisualAreaRegion RegionAttribute { get; }

        IntRect Region { get; }
    }
}
