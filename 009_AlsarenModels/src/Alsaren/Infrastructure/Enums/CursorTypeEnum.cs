/*
 * Numbers five cursor choices from zero to four, each name bound to a fixed integer value.
 */
using System.Reflection;

namespace Alsaren.Infrastructure.Enums
{
    [Obfuscation(Exclude = true)]
    public enum CursorTypeEnum
    {
        CursorType1Icon = 0,

        CursorType2Icon = 1,
        CursorType3Icon = 2,
        CursorType4Icon = 3,
        CursorType5Icon = 4,
    }
}
