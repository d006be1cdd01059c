using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    ///     Defines the image type.
    /// </summary>
    public interface IImageType
    {
        /// <summary>
        ///     Gets identity of image.
        /// </summary>
        string Id { get; }

        /// <summary>
        ///     Gets file extension of stored image, eventhough is not one of png, jpeg nor bmp.
        /// </summary>
        string FileExtension { get; }

        /// <summary>
        ///     Gets maximized display format allowed by image type.
        /// </summary>
        MultiDisplayFormatEnum AllowedMaxDisplayFormat { get; }

        /// <summary>
        ///     Gets value indicating whether stores cine of active visual is allowed or not.
        /// </summary>
        bool AllowStoreCine { get; }

        /// <summary>
        /// <see cref="Visual.ValidateImageType" />
        /// </summary>
        bool MatchVisual(IVisual visual);

        /// <summary>
        /// 记录对应的Replay文件以便从数据库获取对应的数据
        /// </summary>
        string ReplayFile { get; set; }
    }
}
