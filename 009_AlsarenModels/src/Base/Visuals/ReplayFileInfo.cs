using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 类用于移动光标是得到正确的光标位置和录像画面。
    /// </summary>
    public class ReplayFileInfo
    {
        public ReplayFileInfo(ReferenceAreaEnum replayImageArea, string filePath)
        {
            FilePath = filePath;
            ReplayImageArea = replayImageArea;
        }
        /// <summary>
        /// Image Area of this replay file.
        /// </summary>
        public ReferenceAreaEnum ReplayImageArea { get; private set; }
        /// <summary>
        /// the existed file's path.
        /// </summary>
        public string FilePath { get; private set; }
    }
}
