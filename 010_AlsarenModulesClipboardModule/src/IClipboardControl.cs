// Written for the build: declared nowhere. The clipboard's views (015 ClipboardListControl and
// ClipboardTouchControl) are IClipboardControls; nothing calls a member through it.
namespace Alsaren.Modules.ClipboardModule
{
    public interface IClipboardControl
    {
    }
}
