using System;

namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// Where an annotation's anchor point sits on its text: one horizontal part and one vertical part.
    /// </summary>
    [Flags]
    public enum AlignmentEnum
    {
        Left = 0x01,
        Center = 0x02,
        Right = 0x04,
        Top = 0x10,
        Middle = 0x20,
        Bottom = 0x40,

        LeftTop = Left | Top,
        CenterTop = Center | Top,
        RightTop = Right | Top,
        LeftCenter = Left | Middle,
        CenterCenter = Center | Middle,
        RightCenter = Right | Middle,
        LeftBottom = Left | Bottom,
        CenterBottom = Center | Bottom,
        RightBottom = Right | Bottom,

        LeftMiddle = LeftCenter,
        RightMiddle = RightCenter,
    }
}
