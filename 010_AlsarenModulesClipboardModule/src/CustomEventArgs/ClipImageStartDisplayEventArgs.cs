/*
 * Start-of-display event data that passes only the clip image, so VisualAreas stays null and
 * AdornerTree empty.
 */
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.ClipboardModule.CustomEventArgs
{
    public class ClipImageStartDisplayEventArgs : ClipImageDisplayedEventArgs
    {
        public ClipImageStartDisplayEventArgs(ClipImageSource clipImage)
            : base(clipImage)
        {
        }

     
    }
}
