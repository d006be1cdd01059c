/*
 * Draws a lasso outline from traced points and converts the enclosed area into a byte mask. Points
 * from the view model's TracePoints are mapped through the parent visual area's ConvertMatrix and
 * appended to one open polyline figure, and a Reset clears it. For a Composite display target the
 * view registers ConvertToBitmapSource with the model. That method moves to the main dispatcher,
 * closes and fills the figure, renders the shape, and marks each pixel as inside or outside the
 * lasso. The result is inverted when the model's EraseInside is false.
 */
namespace Alsaren.Modules.FourD.View.MagicCut {
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Alsaren.DataManager.Utilities;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.DataTypes;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Modules.RenderModule.View.Containers.Common;
    using Alsaren.Utilities;

    public class LassoEraseRegionView : System.Windows.Shapes.Shape {
        readonly PathGeometry _geometry;
        VisualAreaControlBase _areaControl;
        /// <summary>
        /// Cached once found. While null, every access repeats the parent lookup.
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

        public LassoEraseRegionView() {
            // The fill alpha is 1, so it is barely visible but still nonzero. Once filled, an
            // inside pixel renders as premultiplied 1,1,1,1, which the mask test in GenerateBitmap
            // counts as inside.
            this.Fill = new SolidColorBrush(Color.FromArgb(0x01, 0xff, 0xff, 0xff));
            StrokeThickness = 1;
            Stroke = Brushes.White;
            // Under Nonzero, areas of a self-crossing lasso that the path winds around two or more
            // times are still filled.
            this._geometry = new PathGeometry {
                FillRule = FillRule.Nonzero,
            };

            // The Loaded handler covers a DataContext that was set before a parent visual area
            // could be found.
            Loaded += OnLoaded;
            
        }

        void OnLoaded(object sender, RoutedEventArgs e) {
            var context = DataContext as LassoEraseRegionViewModel;
            if (VisualAreaControl != null && context != null) {
                if (ScanImageControlBase.GetDisplayTarget(VisualAreaControl) == DisplayTarget.Composite) {
                    context.RegisterBitmapGenerator(this.ConvertToBitmapSource);
                }
            }
        }

        /// <summary>
        /// Invoke blocks the caller until GenerateBitmap finishes on the main dispatcher, then
        /// returns its mask.
        /// </summary>
        NativeArray ConvertToBitmapSource(int width, int height) {
            // Closing the figure and rendering have to run on the main dispatcher, which owns the
            // figure, because the generator may be called from another thread.
            var result = (NativeArray)ServiceManager.MainDispatcher.Invoke(DispatcherPriority.Render, new System.Func<Int32Size, NativeArray>(
                                this.GenerateBitmap), new Int32Size(width, height));

            return result;
 
        }

        /// <summary>
        /// Closing and filling the figure is permanent. After a mask is generated, the on-screen
        /// outline stays closed and filled, and later points extend the closed figure until a Reset
        /// clears it.
        /// </summary>
        NativeArray GenerateBitmap(Int32Size size) {
            if (this._geometry.Figures.Count > 0) {
                this._geometry.Figures[0].IsClosed = true;
                this._geometry.Figures[0].IsFilled = true;
            }

            // Without a lasso model, reversed stays false and inside pixels become 255.
            bool reversed = false;
            var context = DataContext as LassoEraseRegionViewModel;
            if (context != null) {
                reversed = !context.EraseInside;
            }

            var retargetedArray = new RenderTargetBitmap(size.Width, size.Height, 96.0, 96.0, PixelFormats.Pbgra32);
            retargetedArray.Render(this);
            retargetedArray.Freeze();

            // Four bytes per Pbgra32 pixel, with rows packed without padding.
            int stride = size.Width * 4;
            var renderTargetBitmapPixelsArray = new byte[stride * size.Height];
            retargetedArray.CopyPixels(Int32Rect.Empty, renderTargetBitmapPixelsArray, stride, 0);
            var maskBitmapBits = new NativeArray(size.Width * size.Height);
            // A pixel counts as inside when all four bytes are equal and nonzero. Premultiplied
            // white always meets this: a full stroke pixel is 255,255,255,255, a filled pixel is
            // 1,1,1,1, and an edge pixel at half coverage is about 128,128,128,128. The
            // transparent background, 0,0,0,0, fails the nonzero check.
            for (int indexOfPixelsArray = 0, indexOfBitsArray = 0; (long)indexOfPixelsArray < renderTargetBitmapPixelsArray.Length; indexOfPixelsArray += 4, indexOfBitsArray++) {
                var pixels = renderTargetBitmapPixelsArray;
                if (pixels[indexOfPixelsArray] == pixels[indexOfPixelsArray + 1] &&
                    pixels[indexOfPixelsArray + 1] == pixels[indexOfPixelsArray + 2] &&
                    pixels[indexOfPixelsArray + 2] == pixels[indexOfPixelsArray + 3] &&
                    pixels[indexOfPixelsArray + 3] != 0) {
                    // Inside pixels become 255 and outside pixels 0; reversed swaps the two
                    // values.
                    maskBitmapBits[indexOfBitsArray] = (byte)(reversed ? 0 : 255);
                } else {
                    maskBitmapBits[indexOfBitsArray] = (byte)(reversed ? 255 : 0);
                }
            }

            return maskBitmapBits;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            // Detaches from the old model before attaching the new one, and clears the figure so
            // the previous lasso is not kept.
            if (e.Property == DataContextProperty) {
                var old = e.OldValue as LassoEraseRegionViewModel;
                if (old != null) {
                    ((INotifyCollectionChanged)old.TracePoints).CollectionChanged -= CircleCentersOnCollectionChanged;
                }
                this._geometry.Figures.Clear();
                var newValue = e.NewValue as LassoEraseRegionViewModel;
                if (newValue != null) {
                    ((INotifyCollectionChanged)newValue.TracePoints).CollectionChanged += CircleCentersOnCollectionChanged;
                    // Registration happens only when a parent is already found and the display
                    // target is Composite. Otherwise OnLoaded attempts it.
                    if (VisualAreaControl != null && ScanImageControlBase.GetDisplayTarget(VisualAreaControl) == DisplayTarget.Composite) {
                        newValue.RegisterBitmapGenerator(this.ConvertToBitmapSource);
                    }
                }
            }
        }

        /// <summary>
        /// Only Add and Reset are handled. Remove, Replace and Move throw NotSupportedException.
        /// </summary>
        void CircleCentersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add) {
                // Points added while no parent is found are dropped.
                if (VisualAreaControl != null) {
                    foreach (Point item in e.NewItems) {
                        Point transform = VisualAreaControl.ConvertMatrix.Transform(item);
                        // The first point starts a new open, unfilled figure. Fill and closure are
                        // applied only in GenerateBitmap.
                        if (this._geometry.Figures.Count == 0) {
                            var figure = new PathFigure {
                                IsClosed = false,
                                IsFilled = false,
                                StartPoint = transform,
                            };
                            figure.Segments.Add(new PolyLineSegment());
                            this._geometry.Figures.Add(figure);
                            continue;
                        }
                        // Every point after the first is appended to the one PolyLineSegment of
                        // figure 0.
                        var segment = (PolyLineSegment)this._geometry.Figures[0].Segments[0];
                        segment.Points.Add(transform);
                    }
                }
            } else if (e.Action == NotifyCollectionChangedAction.Reset) {
                this._geometry.Figures.Clear();
            } else {
                throw new System.NotSupportedException();
            }
        }
    }
}
