using System.Collections.Generic;
using System.Linq;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// Written from its callers: what a save or an export writes, as the clip images it holds.
    /// </summary>
    public abstract class SaveItemGroup
    {
        public abstract IEnumerable<ClipImage> Images { get; }
    }

    /// <summary>
    /// The clip images the user picked (exam review, transfer windows).
    /// </summary>
    public class ImageItemGroup : SaveItemGroup
    {
        private readonly List<ClipImage> _images;

        public ImageItemGroup(IEnumerable<ClipImage> images)
        {
            _images = images.ToList();
        }

        public override IEnumerable<ClipImage> Images
        {
            get { return _images; }
        }
    }
}
