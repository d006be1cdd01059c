using System;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.CustomEventArgs
{
    /// <summary>
    /// A clip image the patient manager removed from the archive.
    /// </summary>
    public class ClipImageDeletedEventArgs : EventArgs
    {
        public ClipImageDeletedEventArgs(ClipImage image)
        {
            Image = image;
        }

        public ClipImage Image { get; private set; }
    }
}
