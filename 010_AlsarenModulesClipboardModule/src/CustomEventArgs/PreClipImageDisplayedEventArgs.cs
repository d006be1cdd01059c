/*
 * Pre-display event data whose CanDisplay flag starts true and is the only member handlers can
 * change.
 */
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ClipboardModule.CustomEventArgs
{
    public class PreClipImageDisplayedEventArgs : ClipImageDisplayedEventArgs
    {
        public PreClipImageDisplayedEventArgs(ClipImageSource clipImage)
            : base(clipImage)
        {
            this.CanDisplay = true;
        }

        public bool CanDisplay { get; set; }
    }
}
