/*
 * Lists image display layouts, with Normal at -1 and the split and full layouts numbered from
 * zero.
 */
namespace Alsaren.Infrastructure.Enums
{
    public enum DisplayModeEnum
    {
        Normal = -1,
        UpDown13B = 0,
        UpDownHalfHalf = 1,
        UpDown23B = 2,
        SideBySideHalfHalf = 3,
        SideBySide14BOther = 4,
        FullOther = 5,
        FullTissue = 6
    }
}
