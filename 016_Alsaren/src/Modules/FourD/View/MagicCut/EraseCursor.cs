/*
 * Draws a white filled circle that follows the mouse over the scan image. The circle's centre
 * comes from a MultiBinding that combines three values: the visual area's
 * DataContext.MouseLocationOnScanImage, plus ImageWidth and ImageHeight. Those two properties
 * mirror the ActualWidth and ActualHeight of a ScanImageControlBase ancestor. A
 * MouseLocationTransformExtension turns the combined values into a point in the visual area's
 * coordinates. Whenever the cursor's visibility changes, the render service's auxiliary line layer
 * is set to the opposite visibility.
 */
namespace Alsaren.Modules.FourD.View.MagicCut
{
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Modules.RenderModule;
    using Alsaren.Modules.RenderModule.View.Containers.Common;

    public class EraseCursor : Shape
    {
        /// <summary>
        /// ImageWidth and ImageHeight exist so the ancestor's size can act as a source inside the
        /// centre MultiBinding.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty        = DependencyProperty.Register("ImageWidth", typeof(double), typeof(EraseCursor));

        public static readonly DependencyProperty ImageHeightProperty       = DependencyProperty.Register("ImageHeight", typeof(double), typeof(EraseCursor));

        readonly EllipseGeometry _geometry;

        protected override Geometry DefiningGeometry
        {
            get
            {
                return _geometry;
            }
        }

        public double ImageWidth
        {
            get
            {
                return (double)GetValue(ImageWidthProperty);
            }
            set
            {
                SetValue(ImageWidthProperty, value);
            }
        }

        public double ImageHeight
        {
            get
            {
                return (double)GetValue(ImageHeightProperty);
            }
            set
            {
                SetValue(ImageHeightProperty, value);
            }
        }

        /// <summary>
        /// radius is given in visual-area units. A stroke thickness of zero keeps the drawn circle
        /// exactly that size.
        /// </summary>
        public EraseCursor(double radius, VisualAreaControlBase control)
        {
            this.Fill = Brushes.White;
            StrokeThickness = .0;
            _geometry = new EllipseGeometry
            {
                RadiusX=  radius,
                RadiusY = radius,
            };

            Binding binding;

            // This binding resolves against a ScanImageControlBase ancestor, so ImageWidth stays
            // unset until the cursor is placed under one.
            binding = new Binding("ActualWidth")
            {
                RelativeSource = new RelativeSource
                {
                    AncestorType = typeof(ScanImageControlBase),
                },
            };
            SetBinding(ImageWidthProperty, binding);

            binding = new Binding("ActualHeight")
            {
                RelativeSource = new RelativeSource
                {
                    AncestorType = typeof(ScanImageControlBase),
                },
            };
            SetBinding(ImageHeightProperty, binding);

            // Each cursor has its own converter, so its controls are not those of another cursor.
            var converter = new MouseLocationTransformExtension();
            converter.ScanImage = control.GetParentObject<ScanImageControlBase>();
            converter.VisualArea = control;

            // The order of the bindings must match what the converter expects: values[0] is the
            // Point, then width, then height.
            var bingdingEx = new MultiBinding { Converter = converter };
            bingdingEx.Bindings.Add(new Binding("DataContext.MouseLocationOnScanImage") { Source = control });
            bingdingEx.Bindings.Add(new Binding("ImageWidth") { Source = this });
            bingdingEx.Bindings.Add(new Binding("ImageHeight") { Source = this });

            // The binding targets the EllipseGeometry's Center. While any input is missing or
            // mistyped, the converter returns UnsetValue and the centre keeps its default.
            BindingOperations.SetBinding(_geometry, EllipseGeometry.CenterProperty, bingdingEx);
        }

        
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // IsVisible is matched by name. While the cursor is visible the auxiliary lines are
            // hidden, and they reappear when it is hidden.
            if (e.Property.Name == "IsVisible")
            {
                var auxLayer = ServiceManager.Instance.GetService<IRenderService>().AuxiliaryLineLayer;
                auxLayer.IsVisible = !IsVisible;
            }
        }
    }
}
