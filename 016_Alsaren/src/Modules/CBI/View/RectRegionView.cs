/*
 * Draws a rectangle region as a WPF shape. Its RectangleGeometry follows the data context's Rect,
 * is transformed by the ConvertMatrix of the nearest VisualAreaControlBase ancestor, and is
 * stroked with the data context's Indicator. All of this is wired through bindings set in the
 * constructor, so the shape updates when any source changes.
 */
namespace Alsaren.Modules.CBI.View
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Alsaren.Modules.RenderModule.View.Containers.Common;

    public class RectRegionView : Shape
    {
        private readonly RectangleGeometry _geometry;

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }

        public static readonly DependencyProperty ConvertMatrixProperty = DependencyProperty.Register(
            "ConvertMatrix", typeof (Matrix), typeof (RectRegionView));

        public Matrix ConvertMatrix
        {
            get { return (Matrix) GetValue(ConvertMatrixProperty); }
            set { SetValue(ConvertMatrixProperty, value); }
        }

        /// <summary>
        /// Turns the bound Matrix into a MatrixTransform for Geometry.Transform. The conversion
        /// runs one way only, and ConvertBack throws.
        /// </summary>
        class MatrixToTransformConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var matrix = (Matrix)value;
                return new MatrixTransform(matrix);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        public RectRegionView()
        {
            StrokeThickness = 1;
            Fill = null;
            // This binding resolves only once the view sits below a VisualAreaControlBase in the
            // tree.
            this.SetBinding(ConvertMatrixProperty, new Binding("ConvertMatrix")
                                                       {
                                                           RelativeSource = new RelativeSource()
                                                           {
                                                               AncestorType = typeof(VisualAreaControlBase),
                                                               Mode = RelativeSourceMode.FindAncestor
                                                           }
                                                       });
            _geometry = new RectangleGeometry();
            // Binding to this with the path DataContext.Rect re-evaluates the geometry both when
            // the data context is replaced and when its Rect changes.
            BindingOperations.SetBinding(_geometry, RectangleGeometry.RectProperty, new Binding("DataContext.Rect")
            {
                Source = this,
            });
            BindingOperations.SetBinding(_geometry, Geometry.TransformProperty, new Binding("ConvertMatrix")
            {
                Source = this,
                Converter = Converter
            });
            SetBinding(StrokeProperty, new Binding("Indicator"));
        }

        /// <summary>
        /// The converter is created by a static initializer, so it exists before any constructor
        /// uses it and is shared by all instances.
        /// </summary>
        private static readonly MatrixToTransformConverter Converter = new MatrixToTransformConverter();
    }
}
