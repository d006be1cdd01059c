/*
 * An immutable data item for one star in a GradeControl: its number, radius, selection state and
 * both fill brushes, all set once in the constructor through private setters. It carries both
 * brushes so that the fill can be chosen by IsSelected wherever the item is displayed.
 */
using System.Windows.Media;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// 单个五角星的显示数据
    /// </summary>
    public class Pentagram
    {
        /// <summary>
        /// 序号(从1开始)
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// 五角星所在的圆半径
        /// </summary>
        public int Radius { get; private set; }

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsSelected { get; private set; }

        /// <summary>
        /// 选中后的背景颜色
        /// </summary>
        public Brush SelectedPentagramBackground { get; private set; }

        /// <summary>
        /// 未被选中的背景颜色
        /// </summary>
        public Brush UnSelectedPentagramBackground { get; private set; }

        /// <summary>
        /// The values are stored exactly as given; the constructor does not check them for range or
        /// null.
        /// </summary>
        public Pentagram(int id, int radius, bool isSelected, Brush selectedBrush, Brush unSelectedBrush)
        {
            Id = id;
            Radius = radius;
            IsSelected = isSelected;
            SelectedPentagramBackground = selectedBrush;
            UnSelectedPentagramBackground = unSelectedBrush;
        }
    }
}
