/*
 * Represents an image type whose id is not registered. ImageTypes.GetType returns the single
 * Instance when no registered type matches. The type matches no visual and does not allow cine
 * storing. ReplayFile is settable on this shared instance, and a current-type setter may write it.
 */
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// 存图类型不明(未注册)
    /// </summary>
    public class UnknownImageType : IImageType
    {
        private UnknownImageType()
        {
            FileExtension = ".UnknownImageType";
            Id = "UnknownImageType";
            AllowStoreCine = false;
            AllowedMaxDisplayFormat = MultiDisplayFormatEnum.FormatOneVertical;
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

        /// <summary>
        /// Always false, so this type never claims a visual.
        /// </summary>
        public bool MatchVisual(IVisual visual)
        {
            return false;
        }

        /// <summary>
        /// The only instance, since the constructor is private.
        /// </summary>
        public static readonly UnknownImageType Instance = new UnknownImageType();

        /// <summary>
        /// 复访文件路径
        /// </summary>
        public string ReplayFile { get; set; }
    }
}
