/*
 * Pairs a replay image's reference area with its file path; both are set once in the constructor
 * and are read-only afterwards.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.Visuals
{
    public class ReplayFileInfo
    {
        /// <summary>
        /// Neither argument is checked, so a null path is stored as given.
        /// </summary>
        public ReplayFileInfo(ReferenceAreaEnum replayImageArea, string filePath)
        {
            FilePath = filePath;
            ReplayImageArea = replayImageArea;
        }

        /// <summary>
        /// Image save area
        /// </summary>
        public ReferenceAreaEnum ReplayImageArea { get; private set; }

        /// <summary>
        /// Cine file path
        /// </summary>
        public string FilePath { get; private set; }
    }
}
