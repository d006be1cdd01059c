/*
 * Lists the four free-view traversal directions, numbered from zero.
 */
namespace Alsaren.Infrastructure.Enums
{
    public enum FreeViewDirectionEnum
    {
        LeftRight = 0,
        RightLeft,
        UpDown,
        DownUp,
    }
}
