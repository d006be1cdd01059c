/*
 * Draws a closed yellow outline whose corners come from a PanningIndicatorViewModel's vertex
 * points, scaled to the size of the enclosing VisualControlBase. One PathFigure holding a single
 * PolyLineSegment is built once and refilled in place by UpdateVertexPoints. That refill runs on
 * load, on every view-model property change and whenever the parent control resizes. The parent is
 * looked up on Loaded, so no outline is built until the element is loaded and has a view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.RenderModule.View.Adorners.PView
{
    public class PanningIndicatorView : FrameworkElement
    {
        public PanningIndicatorView()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged+=OnDataContextChanged;
            // Created once; UpdateVertexPoints rewrites its start point and segment points instead
            // of building new geometry.
            _figure = new PathFigure()
                {
                    Segments = new PathSegmentCollection() { new PolyLineSegment() },
                    IsClosed = true
                };
            _path = new PathGeometry()
            {
                Figures = new PathFigureCollection()
                {
                    _figure
                }
            };
            _pen = new Pen(Brushes.Yellow, 1);

        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribes from the old view model so it no longer drives this view, then
            // subscribes to the new one and redraws at once.
            if(e.OldValue is PanningIndicatorViewModel)
            {
                ((PanningIndicatorViewModel)e.OldValue).PropertyChanged -= UpdateVertexPoints;
            }

            if (e.NewValue is PanningIndicatorViewModel)
            {
                ((PanningIndicatorViewModel)e.NewValue).PropertyChanged += UpdateVertexPoints;
                UpdateVertexPoints(null,null);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _visual.SizeChanged -= UpdateVertexPoints;
            
        }

        private VisualControlBase _visual;
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _visual = this.GetParentObject<VisualControlBase>();
            _visual.SizeChanged += UpdateVertexPoints;
            UpdateVertexPoints(null,null);
        }

        /// <summary>
        /// Serves as both the PropertyChanged and the SizeChanged handler through delegate
        /// contravariance, so any property change rebuilds the points.
        /// </summary>
        private void UpdateVertexPoints(object sender, EventArgs e)
        {
            var data = DataContext as PanningIndicatorViewModel;
            // Needs at least two points and a measured parent, otherwise the previous outline
            // stays; points are fractions of the parent size, so (0.5, 0.25) on a 400×200 control
            // becomes (200, 50).
            if(data !=null && data.VertexPoints.Length>1 &&_visual !=null && _visual.ActualWidth>0)
            {
                ((PolyLineSegment)_figure.Segments[0]).Points.Clear();
                _figure.StartPoint = new Point(data.VertexPoints[0].X * _visual.ActualWidth, data.VertexPoints[0].Y*_visual.ActualHeight);
                for (int i = 1; i < data.VertexPoints.Length; i++)
                {
                    ((PolyLineSegment)_figure.Segments[0]).Points.Add(new Point(data.VertexPoints[i].X * _visual.ActualWidth, data.VertexPoints[i].Y * _visual.ActualHeight));
                }
                InvalidateVisual();
            }
        }

        private readonly PathFigure _figure;
        private readonly PathGeometry _path;
        private readonly Pen _pen;

        protected override void OnRender(DrawingContext drawingContext)
        {
            // With a null brush only the outline is stroked, and IsClosed joins the last point
            // back to the first.
            drawingContext.DrawGeometry(null,_pen,_path);
        }

    }
}
