/*
 * Describes the VRD image type, which ImageTypes registers as its default type. It has id VRD and
 * an empty file extension, and it allows cine storing. It matches only visuals that implement both
 * IReplayVisual and IVrdVisual. One shared instance is created lazily, and its ReplayFile is set
 * and cleared by the current-type setter.
 */
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// VRD/REF图像存储类型
    /// </summary>
    public class VrdImageType : IImageType
    {
        private static IImageType _instance;

        private VrdImageType()
        {
            // Empty extension, unlike UnknownImageType, which has a fixed dummy extension.
            FileExtension = string.Empty;
            Id = "VRD";
            AllowedMaxDisplayFormat = MultiDisplayFormatEnum.FormatOneVertical;
            AllowStoreCine = true;
        }

        /// <summary>
        /// 图像类型Id
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// 图像文件扩展名
        /// </summary>
        public string FileExtension { get; private set; }

        /// <summary>
        /// 允许的最大显示格式
        /// </summary>
        public MultiDisplayFormatEnum AllowedMaxDisplayFormat { get; private set; }

        /// <summary>
        /// 允许连续采图
        /// </summary>
        public bool AllowStoreCine { get; private set; }

        public bool MatchVisual(IVisual visual)
        {
            // Both interfaces are required; a visual implementing only one of them does not match.
            return visual is IReplayVisual && visual is IVrdVisual;
        }

        /// <summary>
        /// 复访文件路径
        /// </summary>
        public string ReplayFile { get; set; }

        public static IImageType Instance
        {
            // Created on the first read and reused after, so identity comparisons against Instance
            // hold.
            get { return _instance ?? (_instance = new VrdImageType()); }
        }
    }
}
