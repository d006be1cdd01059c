/*
 * Lists clipboard operation states, with None at -1 and the mouse states numbered from zero.
 */
namespace Alsaren.Infrastructure.Enums
{
    public enum ClipBoardOperationStatusEnum
    {
        None = -1,
        MouseEnter,
        MouseLeave,
        CursorLeave
    }
}
