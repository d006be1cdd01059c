/*
 * One B-line made of left, center and right segments, plus a width.
 */
using System;

namespace Alsaren.DataTypes
{
    public class BLine
    {
        /// <summary>
        /// Absolute X distance between the right and left start points; for example, X values 25
        /// and 40 give 15.
        /// </summary>
        public int Thickness
        {
            get
            {
                return Math.Abs(Right.StartPoint.X - this.Left.StartPoint.X);
            }
        }

        public double Width { get; set; }

        public LineSegmentInfo Left { get; } = new LineSegmentInfo();

        public LineSegmentInfo Center { get; } = new LineSegmentInfo();

        public LineSegmentInfo Right { get; } = new LineSegmentInfo();
    }
}
