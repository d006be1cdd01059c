/*
 * Flag values for list view directions, where Both combines Vertical and Horizontal into 3.
 */
using System;

namespace Alsaren.Infrastructure.Enums
{
    [Flags]
    public enum ListViewDirection
    {
        Both = Vertical | Horizontal,
        Vertical = 0x01,
        Horizontal = 0x02
    }
}
