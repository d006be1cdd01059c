/*
 * Lays out children of nonzero size in a fixed number of equal-width columns, filling across each
 * row and stacking each column independently. Measure first sizes every child without bounds and
 * drops any with zero width or height. It stores the rest in a list and sizes them at the cell
 * width. Arrange reuses that list, so it depends on the preceding measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// 所有元素大小都相同的面板，可以供Grid使用
    /// </summary>
    public class UniformPanel : Panel
    {
        public static readonly DependencyProperty ColumnsProperty;

        /// <summary>
        /// Rebuilt on every measure and read by ArrangeOverride; it holds only children whose
        /// unbounded desired size is nonzero in both dimensions.
        /// </summary>
        private List<UIElement> VisibleChildren;

        static UniformPanel()
        {
            ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(UniformPanel), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// Uses ceiling division over all children, visible or not: 5 children in 2 columns give (5
        /// + 2 - 1) / 2 = 3. A Columns value of zero makes this throw.
        /// </summary>
        public int Rows
        {
            get { return (this.InternalChildren.Count + Columns - 1) / Columns; }
        }

        protected override Size MeasureOverride(Size sizeAvailable)
        {
            // Get desired sizes and determine maximum
            Size[] sizeRow = new Size[this.Rows];
            this.VisibleChildren = new List<UIElement>();

            // Measure children to determine maximum in each row
            for (int i = 0; i < this.Children.Count; i++)
            {
                this.Children[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // Skip invisible child
                if (this.Children[i].DesiredSize.Width == 0 || this.Children[i].DesiredSize.Height == 0)
                {
                    continue;
                }

                this.VisibleChildren.Add(this.Children[i]);//将可见的子控件存起来，供ArrangeOverride调用
            }
            for (int i = 0; i < this.VisibleChildren.Count; i++)
            {
                // Rows are indexed by position among visible children, who never outnumber all
                // children, so row always stays inside the array.
                int row = i / this.Columns;
                sizeRow[row].Width += this.VisibleChildren[i].DesiredSize.Width;
                // The height is taken at the cell width the child is arranged at, where wrapping
                // content grows taller than its natural height.
                this.VisibleChildren[i].Measure(new Size(sizeAvailable.Width / this.Columns, double.PositiveInfinity));
                sizeRow[row].Height = Math.Max(sizeRow[row].Height, this.VisibleChildren[i].DesiredSize.Height);
            }

            // Determine needed availabe height
            double heightTotal = sizeRow.Select(size => size.Height).Aggregate(0.0, (sum, next) => sum + next);
            // Height is the sum of the per-row maxima, and width is the widest row's sum of
            // natural widths; with no visible children, both are zero.
            double widthTotal = sizeRow.Length == 0 ? 0 : sizeRow.Max(size => size.Width);

            // Determine size of cell based on total available size
            double widthCell = sizeAvailable.Width / this.Columns;
            foreach (UIElement child in this.VisibleChildren)
            {
                child.Measure(new Size((double)widthCell, double.PositiveInfinity));
            }

            return new Size(widthTotal, heightTotal);
        }

        protected override Size ArrangeOverride(Size sizeFinal)
        {
            double[] heightCell = new double[this.Columns];
            double widthCell = sizeFinal.Width / this.Columns;
            for (int i = 0; i < this.VisibleChildren.Count; i++)
            {
                // Each column keeps its own running height, so a child sits directly under the
                // previous child in its column rather than on a shared row line. With 2 columns
                // and heights 30, 50 and 20, the third child lands at y = 30. A column's stack
                // never exceeds the measured sum of row maxima.
                int col = i % this.Columns;
                this.VisibleChildren[i].Arrange(new Rect(col * widthCell, heightCell[col], widthCell, this.VisibleChildren[i].DesiredSize.Height));
                heightCell[col] += this.VisibleChildren[i].DesiredSize.Height;
            }

            return sizeFinal;
        }
    }
}
