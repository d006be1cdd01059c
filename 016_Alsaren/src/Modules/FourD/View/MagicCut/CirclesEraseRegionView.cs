/*
 * Draws a traced erase stroke as a thick polyline and can render that stroke into a
 * one-byte-per-pixel mask. Each point added to the view model's TracePoints is mapped through the
 * parent visual area's ConvertMatrix and appended to a single open figure, and a Reset clears that
 * figure. When both a parent VisualAreaControlBase and a CirclesEraseRegionViewModel are present,
 * either on Loaded or on a DataContext change, the stroke thickness is set from the model's
 * Radius. If the display target is also Composite, GenerateBitmap is registered with the model and
 * an EraseCursor of the same radius is created.
 */
namespace Alsaren.Modules.FourD.View.MagicCut {
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Alsaren.DataManager.Utilities;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Modules.RenderModule.View.Containers.Common;
    using Alsaren.Utilities;

    public class CirclesEraseRegionView : System.Windows.Shapes.Shape {
        public static readonly DependencyProperty EraseCursorProperty = DependencyProperty.Register(
            "EraseCursor", typeof(EraseCursor), typeof(CirclesEraseRegionView));

        /// <summary>
        /// The only geometry returned by DefiningGeometry. It holds at most one figure: an open
        /// polyline that grows point by point.
        /// </summary>
        readonly PathGeometry _geometry;
        VisualAreaControlBase _areaControl;
        /// <summary>
        /// Looks up the parent lazily and caches it once found. While no parent exists, every
        /// access repeats the lookup and returns null.
        /// </summary>
        VisualAreaControlBase VisualAreaControl {
            get {
                return this._areaControl ?? (_areaControl = this.GetParentObject<VisualAreaControlBase>());
            }
        }
        protected override Geometry DefiningGeometry {
            get {
                return this._geometry;
            }
        }

        public EraseCursor EraseCursor {
            get {
                return (EraseCursor)this.GetValue(EraseCursorProperty);
            }
            set {
                this.SetValue(EraseCursorProperty, value);
            }
        }
        
        public CirclesEraseRegionView() {
            // A black stroke leaves only the alpha channel to carry coverage, which GenerateBitmap
            // reads.
            this.Stroke = Brushes.Black;

            // With round caps and joins, the thick stroke is the area swept by a circle of
            // diameter StrokeThickness moving along the polyline.
            this.StrokeStartLineCap = PenLineCap.Round;
            this.StrokeEndLineCap   = PenLineCap.Round;
            this.StrokeLineJoin     = PenLineJoin.Round;

            this._geometry = new PathGeometry();
            
            // The Loaded handler repeats the DataContext setup for the case where the parent
            // lookup returned null when DataContext was first assigned.
            Loaded += OnLoaded;

        }

        void OnLoaded(object sender, RoutedEventArgs e) {
            var context = DataContext as CirclesEraseRegionViewModel;
            if (VisualAreaControl != null && context != null) {
                // Radius is scaled by the visual area's width, and the stroke is one diameter
                // thick. For example, Radius 0.02 and ActualWidth 500 give a StrokeThickness of
                // 20.
                StrokeThickness = ( context.Radius * VisualAreaControl.ActualWidth * 2);

                if (ScanImageControlBase.GetDisplayTarget(VisualAreaControl) == DisplayTarget.Composite)
                {
                    context.RegisterBitmapGenerator(this.GenerateBitmap);
                    // The cursor radius is width times Radius, which is half the stroke thickness
                    // (10 in the example above), so the cursor circle matches the stroke's width.
                    this.EraseCursor = new EraseCursor(VisualAreaControl.ActualWidth * context.Radius, VisualAreaControl);
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            // Detaches from the old model before attaching to the new one, so points from a
            // replaced model never reach this geometry.
            if (e.Property == DataContextProperty) {
                var old = e.OldValue as CirclesEraseRegionViewModel;
                if (old != null) {
                    ((INotifyCollectionChanged)old.TracePoints).CollectionChanged -= CircleCentersOnCollectionChanged;
                }
                // Clearing here stops the old model's trace from staying on screen under the new
                // model.
                this._geometry.Figures.Clear();
                var newValue = e.NewValue as CirclesEraseRegionViewModel;
                if (newValue != null) {
                    ((INotifyCollectionChanged)newValue.TracePoints).CollectionChanged += CircleCentersOnCollectionChanged;
                    // If the parent is not found yet, stroke and generator setup are left to
                    // OnLoaded.
                    if (VisualAreaControl != null)
                    {
                        StrokeThickness =(newValue.Radius * VisualAreaControl.ActualWidth * 2);
                        if (ScanImageControlBase.GetDisplayTarget(VisualAreaControl) == DisplayTarget.Composite)
                        {
                            newValue.RegisterBitmapGenerator(this.GenerateBitmap);

                            this.EraseCursor = new EraseCursor(VisualAreaControl.ActualWidth * newValue.Radius, VisualAreaControl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders this shape at 96 DPI into a Pbgra32 bitmap of the requested size, then keeps
        /// only each pixel's alpha byte. Pbgra32 stores bytes as B, G, R, A, so alpha sits at
        /// offsets 3, 7, 11 and so on. For example, width 2 and height 1 give 8 bytes, and mask[0]
        /// and mask[1] take bytes 3 and 7. Anti-aliased stroke edges produce alpha values between 0
        /// and 255.
        /// </summary>
        NativeArray GenerateBitmap(int width, int height) {
            var maskBitmapBits   = new NativeArray(width * height);
            var renderTargetBitmap = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(this);
            renderTargetBitmap.Freeze();

            // Four bytes per Pbgra32 pixel, with rows packed without padding.
            int stride                              = width * 4;
            var retargetedArrayRetargetedArray      = new byte[stride * height];
            // Int32Rect.Empty copies the whole bitmap.
            renderTargetBitmap.CopyPixels(Int32Rect.Empty, retargetedArrayRetargetedArray, stride, 0);
            
            // The source index starts at 3 and steps by 4 while the mask index steps by 1, so the
            // mask holds exactly width times height entries.
            for (int retargetedArrayIndex = 3, maskBitmapBitsIndex = 0; (long)retargetedArrayIndex < retargetedArrayRetargetedArray.Length; retargetedArrayIndex += 4, maskBitmapBitsIndex++) {
                maskBitmapBits[maskBitmapBitsIndex] = retargetedArrayRetargetedArray[retargetedArrayIndex];
            }

            return maskBitmapBits;
        }


        /// <summary>
        /// Only Add and Reset are handled. Remove, Replace and Move throw NotSupportedException.
        /// </summary>
        void CircleCentersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add) {
                // Points added while no parent is found are dropped and are not replayed later.
                if (VisualAreaControl == null) {
                    return;
                }
                foreach (Point item in e.NewItems) {
                    Point transform = VisualAreaControl.ConvertMatrix.Transform(item);
                    // The first point becomes the StartPoint of a new open, unfilled figure with
                    // an empty PolyLineSegment. Every later point is appended to that segment.
                    if (this._geometry.Figures.Count == 0) {
                        this._geometry.Figures.Add(new PathFigure(transform, new[] { new PolyLineSegment() }, false) { IsFilled = false });
                        continue;
                    }
                    var f = (PolyLineSegment)this._geometry.Figures[0].Segments[0];
                    f.Points.Add(transform);

                }
            } else if (e.Action == NotifyCollectionChangedAction.Reset) {
                this._geometry.Figures.Clear();
            } else {
                throw new System.NotSupportedException();
            }
        }
    }
}
