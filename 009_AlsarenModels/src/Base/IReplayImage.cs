/*
 * Describes a replayed image: whether it is a multimedia stream and whether playback controls
 * show.
 */
namespace Alsaren.Models.Base
{
    public interface IReplayImage
    {
        bool IsMultimediaStream { get; }

        /// <summary>
        /// Dicom视图中播放控制条的显示与隐藏
        /// </summary>
        bool IsShowMediaControl { get; set; }
    }
}
