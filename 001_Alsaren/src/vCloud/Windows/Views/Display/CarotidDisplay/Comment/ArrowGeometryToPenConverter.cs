/*
 * Multi-value converter that turns an editing flag and a geometry into a GeometryDrawing. The
 * drawing has a transparent fill and a 0.2-wide outline, yellow while editing and green-yellow
 * otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;


namespace vCloud.Windows.Views.Display.CarotidDisplay.Comment
{
    /// <summary>
    /// 标注箭头图形转换画笔的值转换器，输入参数：[IsEditing,Geometry]
    /// </summary>
    public class ArrowGeometryToPenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be a bool or the cast throws. values[1] is read with "as", so
            // anything that is not a Geometry yields a drawing with a null geometry.
            bool isEditing = (bool)values[0];
            Geometry geo = values[1] as Geometry;
            if(!isEditing)
                return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.GreenYellow, 0.2), geo);
            else
                return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Yellow, 0.2), geo);
        }

        /// <summary>
        /// Only the forward direction is supported, so bindings that use this converter must be
        /// one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
