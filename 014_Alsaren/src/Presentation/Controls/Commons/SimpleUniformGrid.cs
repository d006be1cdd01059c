/*
 * Sets the uniform grid's shape from its child count before each arrange: children fill at most
 * MaxColumn columns, and the number of rows grows to hold the rest.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// 所有网格子元素大小都相同的高级网格。
    /// </summary>
    public class SimpleUniformGrid : UniformGrid
    {
        /// <summary>
        /// 标识 SimpleUniformGrid.MaxColumn 依赖属性。
        /// </summary>
        public static readonly DependencyProperty MaxColumnProperty = DependencyProperty.Register("MaxColumn", typeof(int), typeof(SimpleUniformGrid), new PropertyMetadata(4));

        /// <summary>
        /// 最大列数。
        /// </summary>
        public int MaxColumn
        {
            get { return (int)GetValue(MaxColumnProperty); }
            set { SetValue(MaxColumnProperty, value); }
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
        {
            // Fewer children than MaxColumn gives one row of exactly that many columns; for
            // example, 3 children with the default of 4 give 3 × 1.
            if (InternalChildren.Count < MaxColumn)
            {
                Columns = InternalChildren.Count;
                Rows = 1;
            }
            else
            {
                Columns = MaxColumn;
                // Otherwise, rows round up: 10 children over 4 columns leave a remainder of 2, so
                // Rows = 2 + 1 = 3. The count includes collapsed children.
                int temp = InternalChildren.Count % Columns;
                if (temp == 0)
                {
                    Rows = InternalChildren.Count / Columns;
                }
                else
                {
                    Rows = InternalChildren.Count / Columns + 1;
                }
            }
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
