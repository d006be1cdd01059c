using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.Enums;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.RenderModule.View.Adorners.AuxiliaryLine
{
    /// <summary>
    /// Auxiliary line cursor shape.
    /// </summary>
    public class AuxiliaryLineView : Shape
    {
        /// <summary>
        /// The auxiliary type property
        /// </summary>
        public static readonly DependencyProperty AuxiliaryTypeProperty
            = DependencyProperty.Register("AuxiliaryType",
                typeof(AuxiliaryType), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(AuxiliaryType.MeasureAuxiliary,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The _horizontal
        /// </summary>
        private readonly LineGeometry _horizontal = new LineGeometry();
        /// <summary>
        /// The _path geometry
        /// </summary>
        private readonly PathGeometry _pathGeometry = new PathGeometry();
        /// <summary>
        /// The _vertical
        /// </summary>
        private readonly LineGeometry _vertical = new LineGeometry();

        /// <summary>
        /// The _left bias
        /// </summary>
        private readonly LineGeometry _leftBias = new LineGeometry();

        /// <summary>
        /// The _right bias
        /// </summary>
        private readonly LineGeometry _rightBias = new LineGeometry();


        /// <summary>
        /// The _left side
        /// </summary>
        private readonly LineGeometry _leftSide = new LineGeometry();

        /// <summary>
        /// The _top side
        /// </summary>
        private readonly LineGeometry _topSide = new LineGeometry();

        /// <summary>
        /// The _right side
        /// </summary>
        private readonly LineGeometry _rightSide = new LineGeometry();

        /// <summary>
        /// The _bottom side
        /// </summary>
        private readonly LineGeometry _bottomSide = new LineGeometry();

        /// <summary>
        /// The big cross dash array property
        /// </summary>
        public static readonly DependencyProperty BigCrossDashArrayProperty
            = DependencyProperty.Register("BigCrossDashArray",
                typeof(DoubleCollection), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The horizontal moveable property
        /// </summary>
        public static readonly DependencyProperty HorizontalMoveableProperty
            = DependencyProperty.Register("HorizontalMoveable",
                typeof(bool), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The mouse location property
        /// </summary>
        public static readonly DependencyProperty MouseLocationProperty
            = DependencyProperty.Register("MouseLocation",
                typeof(Point), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(default(Point),
                    FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The vertical moveable property
        /// </summary>
        public static readonly DependencyProperty VerticalMoveableProperty
            = DependencyProperty.Register("VerticalMoveable",
                typeof(bool), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Size of the cursor property
        /// </summary>
        public static readonly DependencyProperty CursorSizeProperty
            = DependencyProperty.Register("CursorSize", typeof(int), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(8, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Type of the cursor property
        /// </summary>
        public static readonly DependencyProperty CursorTypeProperty
            = DependencyProperty.Register("CursorType", typeof(IconEnum), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(IconEnum.MouseShapeCross, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The region property
        /// </summary>
        public static readonly DependencyProperty RegionProperty
            = DependencyProperty.Register("Region", typeof(Rect), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(default(Rect), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The extended region property
        /// </summary>
        public static readonly DependencyProperty ExtendedRegionProperty
            = DependencyProperty.Register("ExtendedRegion", typeof(Rect), typeof(AuxiliaryLineView),
                new PropertyMetadata(default(Rect)));

        /// <summary>
        /// The is show arrow cursor property
        /// </summary>
        public static readonly DependencyProperty IsShowArrowCursorProperty
            = DependencyProperty.Register("IsShowArrowCursor", typeof(bool), typeof(AuxiliaryLineView),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The current visual area region property
        /// </summary>
        public static readonly DependencyProperty CurrentVisualAreaRegionProperty = DependencyProperty.Register("CurrentVisualAreaRegion", typeof(Rect), typeof(AuxiliaryLineView),
            new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The visual area mouse over property
        /// </summary>
        public static readonly DependencyProperty VisualAreaMouseOverProperty
            = DependencyProperty.Register("VisualAreaMouseOver", typeof(IVisualArea), typeof(AuxiliaryLineView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Gets or sets the extended region.
        /// </summary>
        /// <value>The extended region.</value>
        public Rect ExtendedRegion
        {
            // Has no AffectsRender flag, so changing it alone does not redraw.
            get { return (Rect)GetValue(ExtendedRegionProperty); }
            set { SetValue(ExtendedRegionProperty, value); }
        }
        /// <summary>
        /// Gets or sets the region.
        /// </summary>
        /// <value>The region.</value>
        public Rect Region
        {
            get { return (Rect)GetValue(RegionProperty); }
            set { SetValue(RegionProperty, value); }
        }
        /// <summary>
        /// Gets or sets the size of the cursor.
        /// </summary>
        /// <value>The size of the cursor.</value>
        public int CursorSize
        {
            get { return (int)GetValue(CursorSizeProperty); }
            set { SetValue(CursorSizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the type of the cursor.
        /// </summary>
        /// <value>The type of the cursor.</value>
        public IconEnum CursorType
        {
            get { return (IconEnum)GetValue(CursorTypeProperty); }
            set { SetValue(CursorTypeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the type of the auxiliary.
        /// </summary>
        /// <value>The type of the auxiliary.</value>
        public AuxiliaryType AuxiliaryType
        {
            get { return (AuxiliaryType)GetValue(AuxiliaryTypeProperty); }
            set { SetValue(AuxiliaryTypeProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is show arrow cursor.
        /// </summary>
        /// <value><c>true</c> if this instance is show arrow cursor; otherwise, <c>false</c>.</value>
        public bool IsShowArrowCursor
        {
            get { return (bool)GetValue(IsShowArrowCursorProperty); }
            set { SetValue(IsShowArrowCursorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the big cross dash array.
        /// </summary>
        /// <value>The big cross dash array.</value>
        public DoubleCollection BigCrossDashArray
        {
            get { return (DoubleCollection)GetValue(BigCrossDashArrayProperty); }
            set { SetValue(BigCrossDashArrayProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AuxiliaryLineView"/> is horizontal moveable.
        /// </summary>
        /// <value><c>true</c> if horizontal moveable; otherwise, <c>false</c>.</value>
        public bool HorizontalMoveable
        {
            get { return (bool)GetValue(HorizontalMoveableProperty); }
            set { SetValue(HorizontalMoveableProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current visual area region.
        /// </summary>
        /// <value>The current visual area region.</value>
        public Rect CurrentVisualAreaRegion
        {
            get { return (Rect)GetValue(CurrentVisualAreaRegionProperty); }
            set { SetValue(CurrentVisualAreaRegionProperty, value); }
        }
        /// <summary>
        /// Gets or sets the mouse location.
        /// </summary>
        /// <value>
        /// The mouse location.
        /// </value>
        public Point MouseLocation
        {
            get { return (Point)GetValue(MouseLocationProperty); }
            set { SetValue(MouseLocationProperty, value); }
        }
        /// <summary>
        /// Gets the mouse location on scan image.
        /// </summary>
        /// <returns></returns>
        public Point MouseLocationOnScanImage
        {
            get
            {
                // Converts MouseLocation, stored as a fraction of the scan image, into pixels of
                // the nearest ScanImageControlBase ancestor. With no such ancestor, the raw
                // fractional value is returned unchanged.
                var scanImage = Utility.GetParentObject<ScanImageControlBase>(this);
                if (scanImage != null)
                {
                    var x = MouseLocation.X * scanImage.ActualWidth;
                    var scanImageViewModel = scanImage.DataContext as ScanImageViewModel;
                    // In a relaid-out, non-Peripheral display, the image is divided into two
                    // halves by CoerciveOffset, and x is shifted to match that split.
                    if (scanImageViewModel != null && (scanImageViewModel.ImageRelayout && scanImageViewModel.DisplayFormat != MultiDisplayFormatEnum.Single))
                    {
                        // With width 800 and offset 20, the four bounds are 20, 380, 420 and 780.
                        var first = scanImageViewModel.CoerciveOffset;
                        var second = scanImage.ActualWidth / 2 - scanImageViewModel.CoerciveOffset;
                        var third = scanImage.ActualWidth / 2 + scanImageViewModel.CoerciveOffset;
                        var fourth = scanImage.ActualWidth - scanImageViewModel.CoerciveOffset;
                        // Left band: x is moved right by the offset. In the example above, x=100
                        // becomes 120.
                        if (x > first && x < second)
                        {
                            x += scanImageViewModel.CoerciveOffset;
                        }
                        else if (x > third && x < fourth)
                        {
                            x -= scanImageViewModel.CoerciveOffset;
                        }
                        else if (x > second && x < third)
                        {
                            x = scanImage.ActualWidth / 2;
                        }

                    }
                    return new Point(x, MouseLocation.Y * scanImage.ActualHeight);
                }
                return MouseLocation;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AuxiliaryLineView"/> is vertical moveable.
        /// </summary>
        /// <value>
        /// <c>true</c> if vertical moveable; otherwise, <c>false</c>.
        /// </value>
        public bool VerticalMoveable
        {
            get { return (bool)GetValue(VerticalMoveableProperty); }
            set { SetValue(VerticalMoveableProperty, value); }
        }
        /// <summary>
        /// When implemented in a derived class, returns a <see cref="T:System.Windows.Media.Geometry" /> value that represents the shape.
        /// </summary>
        /// <returns>A <see cref="T:System.Windows.Media.Geometry" /> that represents the shape.</returns>
        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            // The rendered shape is whatever GenerateGeometry last placed in _pathGeometry.
            get { return _pathGeometry; }
        }
        /// <summary>
        /// Gets or sets the visual area mouse over.
        /// </summary>
        /// <value>The visual area mouse over.</value>
        public IVisualArea VisualAreaMouseOver
        {
            get { return (IVisualArea)GetValue(VisualAreaMouseOverProperty); }
            set { SetValue(VisualAreaMouseOverProperty, value); }
        }
        /// <summary>
        /// The line ratio
        /// </summary>
        private const double LineRatio = 0.8d;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuxiliaryLineView"/> class.
        /// </summary>
        public AuxiliaryLineView()
        {
            // Replaces the instance created by the field initializer. The two children added here
            // are cleared on the first render.
            _pathGeometry = new PathGeometry();
            _pathGeometry.AddGeometry(_vertical);
            _pathGeometry.AddGeometry(_horizontal);

            var transform = new RotateTransform();
            #region Property Binding

            var bindingX = new Binding("MouseLocation.X") { Source = this };

            var bindingY = new Binding("MouseLocation.Y") { Source = this };

            // Binds to a "Rotation" path on this control. Only the vertical line gets this
            // rotation, centred on the mouse location.
            var bindingRotation = new Binding("Rotation") { Source = this };

            BindingOperations.SetBinding(transform, RotateTransform.CenterXProperty, bindingX);
            BindingOperations.SetBinding(transform, RotateTransform.CenterYProperty, bindingY);

            BindingOperations.SetBinding(transform, RotateTransform.AngleProperty, bindingRotation);

            _vertical.Transform = transform;

            #endregion
        }
        /// <summary>
        /// Generates the geometry.
        /// </summary>
        protected void GenerateGeometry()
        {
            // The geometry is rebuilt from scratch on every render. The LineGeometry fields are
            // reused and only their endpoints change, so nothing builds up across renders.
            _pathGeometry.Clear();

            switch (AuxiliaryType)
            {
                case AuxiliaryType.CrossSection:
                case AuxiliaryType.MeasureAuxiliary:
                    // CrossSection and MeasureAuxiliary share the small cursor; only its half-size
                    // differs.
                    SetCursorType();

                    break;
                case AuxiliaryType.MeasureAuxiliaryCross:
                    // The big crosshair spans the current visual area, whose region is stored as
                    // fractions and scaled here to the scan image size. It is not added to
                    // _pathGeometry; OnRender draws it directly.
                    var scanImage = Utility.GetParentObject<ScanImageControlBase>(this);
                    if (scanImage != null)
                    {
                        // A line whose axis is not movable keeps its previous endpoints.
                        if (HorizontalMoveable)
                        {
                            _horizontal.StartPoint = new Point(CurrentVisualAreaRegion.Left * scanImage.ActualWidth,
                                MouseLocationOnScanImage.Y);
                            _horizontal.EndPoint = new Point(CurrentVisualAreaRegion.Right * scanImage.ActualWidth,
                               MouseLocationOnScanImage.Y);
                        }
                        if (VerticalMoveable)
                        {
                            _vertical.StartPoint = new Point(MouseLocationOnScanImage.X,
                                CurrentVisualAreaRegion.Top * scanImage.ActualHeight);
                            _vertical.EndPoint = new Point(MouseLocationOnScanImage.X,
                                CurrentVisualAreaRegion.Bottom * scanImage.ActualHeight);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Sets the type of the cursor.
        /// </summary>
        private void SetCursorType()
        {
            // Guards against being called from any path other than the two small-cursor types.
            if (AuxiliaryType != AuxiliaryType.MeasureAuxiliary && AuxiliaryType != AuxiliaryType.CrossSection)
            {
                return;
            }

            StrokeDashArray = null;
            // The offset is the half-length of each stroke. CursorSize 8 gives 4 for CrossSection
            // and 8 for MeasureAuxiliary.
            var offset = AuxiliaryType == AuxiliaryType.CrossSection ? CursorSize / 2d : CursorSize;
            if (IsShowArrowCursor)
            {
                StrokeThickness = 1;
                ArrowCursor();
            }
            else
            {
                StrokeThickness = 2;
                switch (CursorType)
                {
                    case IconEnum.MouseShapeCross:
                        VerticalLine(offset);
                        HorizontalLine(offset);
                        break;
                    case IconEnum.MouseShapeBias:
                        LeftBias(offset);
                        RightBias(offset);
                        break;
                    case IconEnum.MouseShapeBiasCross:
                        HorizontalLine(offset);
                        LeftBias(offset);
                        RightBias(offset);
                        break;
                    case IconEnum.MouseShapeRightBiasCross:
                        VerticalLine(offset);
                        LeftBias(offset);
                        RightBias(offset);
                        break;
                    case IconEnum.MouseShapeRectangularCross:
                        LeftSide(offset);
                        TopSide(offset);
                        RightSide(offset);
                        BottomSide(offset);
                        // The inner cross is shortened to 0.8 of the box offset so it stays inside
                        // the box. With offset 8 it reaches 6.4.
                        offset = offset * LineRatio;
                        VerticalLine(offset);
                        HorizontalLine(offset);
                        break;
                    // Unknown cursor types fall back to the plain cross.
                    default:
                        VerticalLine(offset);
                        HorizontalLine(offset);
                        break;
                }
            }
        }

        /// <summary>
        /// Verticals the line.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void VerticalLine(double offset)
        {
            _vertical.StartPoint =
                new Point(MouseLocationOnScanImage.X, MouseLocationOnScanImage.Y - offset);
            _vertical.EndPoint =
                new Point(MouseLocationOnScanImage.X, MouseLocationOnScanImage.Y + offset);
            _pathGeometry.AddGeometry(_vertical);
        }

        /// <summary>
        /// Horizontals the line.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void HorizontalLine(double offset)
        {
            // Each shape helper clears StrokeDashArray so the small cursor is always drawn solid.
            StrokeDashArray = null;
            _horizontal.StartPoint =
                new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y);
            _horizontal.EndPoint =
                new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y);
            _pathGeometry.AddGeometry(_horizontal);
        }


        /// <summary>
        /// Lefts the bias.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void LeftBias(double offset)
        {
            StrokeDashArray = null;
            // The diagonal runs from the top-left to the bottom-right, in screen coordinates where
            // y grows downward.
            _leftBias.StartPoint =
                new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y - offset);
            _leftBias.EndPoint =
                new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y + offset);
            _pathGeometry.AddGeometry(_leftBias);
        }
        /// <summary>
        /// Rights the bias.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void RightBias(double offset)
        {
            StrokeDashArray = null;
            // The other diagonal, from the bottom-left to the top-right.
            _rightBias.StartPoint =
                new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y + offset);
            _rightBias.EndPoint =
                new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y - offset);
            _pathGeometry.AddGeometry(_rightBias);
        }

        #region 四个边

        /// <summary>
        /// Lefts the side.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void LeftSide(double offset)
        {
            StrokeDashArray = null;
            // The box sides are shortened to LineRatio of the offset, so the corners stay open.
            // With offset 8 each side spans ±6.4.
            _leftSide.StartPoint =
                new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y - offset * LineRatio);
            _leftSide.EndPoint =
                new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y + offset * LineRatio);
            _pathGeometry.AddGeometry(_leftSide);
        }

        /// <summary>
        /// Tops the side.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void TopSide(double offset)
        {
            StrokeDashArray = null;
            _topSide.StartPoint =
                new Point(MouseLocationOnScanImage.X - offset * LineRatio, MouseLocationOnScanImage.Y - offset);
            _topSide.EndPoint =
                new Point(MouseLocationOnScanImage.X + offset * LineRatio, MouseLocationOnScanImage.Y - offset);
            _pathGeometry.AddGeometry(_topSide);
        }

        /// <summary>
        /// Rights the side.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void RightSide(double offset)
        {
            StrokeDashArray = null;
            _rightSide.StartPoint =
                new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y - offset * LineRatio);
            _rightSide.EndPoint =
                new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y + offset * LineRatio);
            _pathGeometry.AddGeometry(_rightSide);
        }

        /// <summary>
        /// Arrows the cursor.
        /// </summary>
        private void ArrowCursor()
        {
            var arrowGGeometry = CreatArrowGeometry();
            _pathGeometry.AddGeometry(arrowGGeometry);
        }

        /// <summary>
        /// Bottoms the side.
        /// </summary>
        /// <param name="offset">The offset.</param>
        private void BottomSide(double offset)
        {
            StrokeDashArray = null;
            _bottomSide.StartPoint = new Point(MouseLocationOnScanImage.X - offset * LineRatio, MouseLocationOnScanImage.Y + offset);
            _bottomSide.EndPoint = new Point(MouseLocationOnScanImage.X + offset * LineRatio, MouseLocationOnScanImage.Y + offset);
            _pathGeometry.AddGeometry(_bottomSide);
        }

        #endregion

        /// <summary>
        /// Creats the arrow geometry.
        /// </summary>
        /// <returns></returns>
        private GeometryGroup CreatArrowGeometry()
        {
            var group = new GeometryGroup();
            // The arrow is drawn pointing down onto the mouse point and then turned 150 degrees
            // about that point.
            var transform = new RotateTransform
            {
                Angle = 150,
                CenterX = (MouseLocationOnScanImage).X,
                CenterY = (MouseLocationOnScanImage).Y
            };
            var arrowGeometry = new StreamGeometry { Transform = transform };
            using (var stc = arrowGeometry.Open())
            {
                DrawArrow(stc);
            }
            // The geometry is frozen because a new one is built on every render and never changes
            // afterwards.
            arrowGeometry.Freeze();
            group.Children.Add(arrowGeometry);
            return group;
        }

        /// <summary>
        /// Draws the arrow.
        /// </summary>
        /// <param name="context">The context.</param>
        private void DrawArrow(StreamGeometryContext context)
        {
            // The outline is a 5-wide shaft with a 15-wide head. Before rotation, its tip p2 sits
            // exactly at the mouse point.
            var x = (MouseLocationOnScanImage).X - 2.5;
            var y = (MouseLocationOnScanImage).Y - 20;
            var startPoint = new Point(x, y);
            var p0 = new Point(x, y + 10);
            var p1 = new Point(x - 5, y + 10);
            var p2 = new Point(x + 2.5, y + 20);
            var p3 = new Point(x + 5 + 5, y + 10);
            var p4 = new Point(x + 5, y + 10);
            var p5 = new Point(x + 5, y);
            // The figure is filled and closed, so the last point joins back to startPoint.
            context.BeginFigure(startPoint, true, true);
            context.LineTo(p0, true, true);
            context.LineTo(p1, true, true);
            context.LineTo(p2, true, true);
            context.LineTo(p3, true, true);
            context.LineTo(p4, true, true);
            context.LineTo(p5, true, true);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Render" /> event. This method is invoked whenever the <see cref="P:System.Windows.Media.Visual.IsRendered" /> property is set.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The geometry must be rebuilt before base.OnRender, which draws DefiningGeometry.
            GenerateGeometry();
            if (AuxiliaryType == AuxiliaryType.MeasureAuxiliaryCross)
            {
                #region Shape  Draw
                // If the resource is not found, the stroke falls back to opaque yellow.
                var stroke = Application.Current.TryFindResource("Measure.Adorner.Stroke") as SolidColorBrush;
                // A null BigCrossDashArray is passed as Dashes as it stands.
                var solidColorBrush = new DashStyle { Dashes = BigCrossDashArray, Offset = 0 };
                var pen = new Pen
                {
                    StartLineCap = PenLineCap.Round,
                    EndLineCap = PenLineCap.Round,
                    Brush = stroke ?? new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FFFFFF00"))),
                    Thickness = 2,
                    DashCap = PenLineCap.Round,
                    DashStyle = solidColorBrush
                };
                if (HorizontalMoveable)
                    drawingContext.DrawGeometry(pen.Brush, pen, _horizontal);
                if (VerticalMoveable)
                    drawingContext.DrawGeometry(pen.Brush, pen, _vertical);

                #endregion
            }

            base.OnRender(drawingContext);
        }
    }
}
