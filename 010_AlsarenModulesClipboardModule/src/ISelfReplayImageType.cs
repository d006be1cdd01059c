/*
 * Contract for an image type that replays a given clip image itself.
 */
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ClipboardModule
{
    public interface ISelfReplayImageType
    {
        void Replay(ClipImageSource clipImage);
    }
}
