using SkiaSharp;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    /// <summary>
    /// 颈动脉3D模型切片模式
    /// </summary>
    public enum ModelSliceType
    {
        /// <summary>
        /// 保持x不变的切片
        /// </summary>
        XEqual,

        /// <summary>
        /// 保持y不变的切片
        /// </summary>
        YEqual,

        /// <summary>
        /// 保持z不变的切片
        /// </summary>
        ZEqual,

        /// <summary>
        /// 保持法向量不变的切片
        /// </summary>
        Normal
    }

    /// <summary>
    /// 颈动脉3D模型尺寸
    /// </summary>
    public struct ModelSize
    {
        /// <summary>
        /// 模型x方向尺寸
        /// </summary>
        public int ModelLengthX;

        /// <summary>
        /// 模型y方向尺寸
        /// </summary>
        public int ModelLengthY;

        /// <summary>
        /// 模型z方向尺寸
        /// </summary>
        public int ModelLengthZ;

        /// <summary>
        /// 一个小面上像素点，三个坐标和颜色，所以按Byte来算需要16个Byte
        /// </summary>
        public int OneFacePixelsNum;
    }

    /// <summary>
    /// 颈动脉3D模型切片结果
    /// </summary>
    public struct ModelSlice
    {
        /// <summary>
        /// 切片图片字节流
        /// </summary>
        public byte[] SliceImageData;

        /// <summary>
        /// 切片图片像素宽度
        /// </summary>
        public int SliceWidth;

        /// <summary>
        /// 切片图片像素高度
        /// </summary>
        public int SliceHeight;
    }
}
