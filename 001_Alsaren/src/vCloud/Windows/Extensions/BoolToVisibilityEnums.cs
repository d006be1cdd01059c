/*
 * Flag bits in which RevertHidden, 0b110, is Revert (0b010) combined with InvisibleHidden (0b100).
 */
using System;

namespace vCloud.Windows.Extensions
{
    [Flags]
    public enum BoolToVisibilityEnums
    {
        None = 0b000,
        Revert = 0b010,
        InvisibleHidden = 0b100,
        RevertHidden = 0b110
    }
}
