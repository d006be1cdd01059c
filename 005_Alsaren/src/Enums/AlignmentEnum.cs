namespace Alsaren.Enums
{
    /// <summary>
    /// the enum of  Alignment
    /// </summary>
    public enum AlignmentEnum
    {
         /// <summary>
         /// Members run row by row, left to right, so value / 3 gives the row and value % 3 the
         /// column; for example MiddleRight = 5 is row 1, column 2.
         /// </summary>
         TopLeft,
         TopCenter,
         TopRight,
         MiddleLeft,
         MiddleCenter,
         MiddleRight,
         BottomLeft,
         BottomCenter,
         BottomRight
     }

}
