/*
 * Base for point-location markers: it holds an empty path as the defining geometry and turns off
 * hit testing, so the marker takes no mouse input. Its static change callback only redraws.
 */
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class LocationView : MeasureAdornerViewBase
    {
        protected PathGeometry Geometry { get; private set; }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return Geometry;
            }
        }

        public LocationView()
        {
            IsHitTestVisible = false;
            Geometry = new PathGeometry();
        }

        protected static void OnIsFinishedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            LocationView cursor = obj as LocationView;
            if (cursor != null)
            {
                cursor.InvalidateVisual();
            }
        }
    }
}
