/*
 * Draws a curve region as a WPF shape. The shape is an unfilled polyline built from the data
 * context's TracePoints, with each point converted to screen space by the ConvertMatrix of the
 * nearest VisualAreaControlBase ancestor. When the data context changes, the subscription to
 * collection changes moves from the old view model to the new one, the geometry is cleared, and
 * the existing points are replayed as one Add. Whether the figure closes follows the view model's
 * CloseCurve through a binding.
 */
namespace Alsaren.Modules.CBI.View
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Modules.RenderModule.View.Containers.Common;

    public class CurveRegionView : Shape
    {
        private readonly PathGeometry _geometry;
        private VisualAreaControlBase _areaControl;

        private VisualAreaControlBase VisualAreaControl
        {
            // A found ancestor is cached. While none is found, the ?? leaves the field null, so
            // the tree is searched again on each access.
            get { return _areaControl ?? (_areaControl = this.GetParentObject<VisualAreaControlBase>()); }
        }

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }

        public CurveRegionView()
        {
            StrokeThickness = 1;
            Fill = null;
            _geometry = new PathGeometry
            {
                FillRule = FillRule.Nonzero,
            };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                var old = e.OldValue as CurveRegionViewModel;
                if (old != null)
                {
                    ((INotifyCollectionChanged)old.TracePoints).CollectionChanged -= CircleCentersOnCollectionChanged;
                }
                // Clearing before the replay keeps the new view model's points from being appended
                // to the previous curve.
                _geometry.Figures.Clear();
                var viewModel = e.NewValue as CurveRegionViewModel;
                if (viewModel != null)
                {
                    ((INotifyCollectionChanged)viewModel.TracePoints).CollectionChanged += CircleCentersOnCollectionChanged;
                    // The whole current collection is passed as added items, so points that
                    // existed before the subscription are drawn too.
                    CircleCentersOnCollectionChanged(this,
                                                     new NotifyCollectionChangedEventArgs(
                                                         NotifyCollectionChangedAction.Add,
                                                         viewModel.TracePoints));
                    Stroke = viewModel.Indicator;
                }
            }
        }

        private void CircleCentersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // If no ancestor is found yet, these added points are skipped, not queued.
                    if (VisualAreaControl != null)
                        foreach (Point point in e.NewItems)
                        {
                            Point convertedPoint = VisualAreaControl.ConvertMatrix.Transform(point);
                            // The first point becomes the figure's StartPoint and later points go
                            // into its single PolyLineSegment. For points A, B and C, A starts the
                            // figure and B and C form the segment.
                            if (_geometry.Figures.Count == 0)
                            {
                                var figure = new PathFigure
                                {
                                    IsFilled = false,
                                    StartPoint = convertedPoint,
                                };
                                // The binding source is the DataContext at the moment the figure
                                // is created.
                                BindingOperations.SetBinding(figure, PathFigure.IsClosedProperty,
                                                             new Binding("CloseCurve")
                                                             {
                                                                 Source = DataContext
                                                             });
                                figure.Segments.Add(new PolyLineSegment());
                                _geometry.Figures.Add(figure);
                            }
                            else
                            {
                                ((PolyLineSegment)_geometry.Figures[0].Segments[0]).Points.Add(convertedPoint);
                            }
                        }
                    break;
                // After a Reset, the next Add starts a fresh figure, because Figures is then
                // empty.
                case NotifyCollectionChangedAction.Reset:
                    _geometry.Figures.Clear();
                    break;
                default:
                    // Remove, Replace and Move are rejected with NotSupportedException.
                    throw new System.NotSupportedException();
            }
        }
    }
}
