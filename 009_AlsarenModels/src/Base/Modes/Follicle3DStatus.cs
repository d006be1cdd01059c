/*
 * Declares the follicle 3D status sequence, the edit operations on follicles, and the mouse
 * operations on the follicle view.
 */
namespace Alsaren.Models.Base.Modes
{
    public enum Follicle3DStatus
    {
        None = 0,
        Pre,
        Inprogressing,
        Render,
        Replay
    }

    public enum Follicle3DEditType
    {
        Pick = 0,
        Add,
        Remove,
        Split,
        Merge
    }

    public enum FollicleViewMouseOperationEnum
    {
        MouseDown,
        MouseUp,
        Capture,
        CursorMove,
    }
}
