/*
 * Board editing modes, and the four sides a placement can take.
 */
namespace vCloud.Windows.Views.Controls
{
    public enum BoardEditType
    {
        ReadOnly,
        Ink,
        Line,
        Erase
    }

    public enum PlacementDirection
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
