/*
 * Builds the drawing used to outline an arrow: the geometry in values[1] gets a transparent fill
 * and a 0.2-thick pen. The pen is GreenYellow only while the item in values[0], or that item's
 * adorner, is the ManipulatingItem of the ManipulatingObject in values[2] and the state is Moving
 * or Rotating; every other case gets Yellow.
 */
namespace Alsaren.Presentation.Shell.CommentModule
{
    #region Using Directives

    using System;
    using System.Windows.Data;
    using System.Globalization;
    using System.Windows.Media;
using Alsaren.Modules.CommentModule.View;
    using Alsaren.Modules.RenderModule.View.Adorners;
    using System.Windows;
    #endregion

    public class ArrowGeometryToPenConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var itemViewModel = values[0] as IAdornerViewModel;
            Geometry geometry = values[1] as Geometry;
            var manipulatingObject = values[2] as ManipulatingObject;
            // The item counts as the target either by direct identity or, for an adorner view
            // model, through its Adorner reference.
            if (manipulatingObject != null && (values[0] == manipulatingObject.ManipulatingItem
                || (itemViewModel != null && itemViewModel.Adorner == manipulatingObject.ManipulatingItem)))
            {
                if (manipulatingObject.ManipulatingState == ManipulatingState.Moving
                    || manipulatingObject.ManipulatingState == ManipulatingState.Rotating)
                {
                    return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.GreenYellow, 0.2), geometry);
                }
                else
                {
                    return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Yellow, 0.2), geometry);
                }
            }
            // Reached when values[2] is not a ManipulatingObject or the item is not its target.
            return new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Yellow, 0.2), geometry);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only: a drawing is never turned back into the bound values.
            throw new NotImplementedException();
        }

        #endregion
    }
}
