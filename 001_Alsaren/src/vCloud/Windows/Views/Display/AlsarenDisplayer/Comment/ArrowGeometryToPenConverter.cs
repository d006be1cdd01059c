/*
 * Builds the drawing for the arrow geometry bound in `values[1]`: a transparent fill outlined by a
 * 0.2-wide pen. The pen is GreenYellow only when the bound item is the `ManipulatingObject`'s
 * current item and its state is Render or Measure. Every other case uses Yellow.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Modules.RenderModule.View.Adorners;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
   public class ArrowGeometryToPenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var newAdornerData = values[0] as IAdornerViewModel;
            var arrowData = values[1] as Geometry;
            var adornerObj = values[2] as ManipulatingObject;
            if (adornerObj != null)
            {
                // The item matches by reference in two ways: either the bound object is itself the
                // manipulating item, or it is an `IAdornerViewModel` whose `Adorner` is that item.
                if (values[0] == adornerObj.ManipulatingItem || (newAdornerData != null && newAdornerData.Adorner == adornerObj.ManipulatingItem))
                {
                    if (adornerObj.ManipulatingState == ManipulatingState.Render || adornerObj.ManipulatingState == ManipulatingState.Measure)
                        return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.GreenYellow, 0.2), arrowData);
                    else
                        return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Yellow, 0.2), arrowData);
                }
            }
            // This is reached when `values[2]` is not a `ManipulatingObject` or the item does not
            // match, so the yellow pen is the default.
            return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Yellow, 0.2), arrowData);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
