// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.CommentModule
{
    /// <summary>
    /// Where an arrow annotation points. IconAnnotation saves it as its int value.
    /// </summary>
    public enum ArrowOrientation
    {
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        Left,
        TopLeft,
        Up,
        Down,
    }
}
