/*
 * Draws a vocal region adorner as a closed outline over a visual area, using the region's polyline
 * mapped through the ConvertMatrix transform. When the DataContext becomes a VocalRegionViewModel,
 * the view subscribes to its adorner's PolyLineChanged and IsDrawingChanged events, unsubscribes
 * from the previous adorner, and applies both states at once. Each polyline or matrix change
 * rebuilds the single StreamGeometry that the Shape base draws. The stroke is dashed while the
 * region's EnableDrawCurve is set and solid otherwise, and debug builds also append the region's
 * sample line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.SpecificImpl.FourDMode.Vocal;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.FourD.View.Vocal
{
    /// <summary>
    /// Class: VocalRegionView
    /// </summary>
    public class VocalRegionView : Shape
    {
        #region Fields

        /// <summary>
        /// Single geometry instance returned by DefiningGeometry. It is cleared and refilled in
        /// place rather than replaced.
        /// </summary>
        private readonly StreamGeometry _geometry;
        private VisualAreaControlBase _areaControl;
        /// <summary>
        /// Reused buffer for the transformed polyline points, cleared on each rebuild.
        /// </summary>
        private readonly List<Point> _points;
        /// <summary>
        /// Dash pattern of 3 units on and 2 off, reused whenever drawing is enabled.
        /// </summary>
        private readonly DoubleCollection _drawingIndicator;

        public static readonly DependencyProperty ConvertMatrixProperty;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Constructs the class.
        /// </summary>
        static VocalRegionView()
        {
            // No default value is given, so ConvertMatrix starts as the default Matrix, which is
            // identity, until it is set. Each change rebuilds the outline.
            ConvertMatrixProperty = DependencyProperty.Register(
                "ConvertMatrix", 
                typeof(Matrix), 
                typeof(VocalRegionView),
                new PropertyMetadata(OnConvertMatrixChanged));

            // Metadata overrides of base properties of Shape.
            StrokeProperty.OverrideMetadata(typeof(VocalRegionView), new FrameworkPropertyMetadata(Brushes.Gold));
            // Together with the stroke override above, this gives a gold, 1-pixel default outline
            // unless an instance sets its own.
            StrokeThicknessProperty.OverrideMetadata(typeof(VocalRegionView), new FrameworkPropertyMetadata(1.0));
        }
        /// <summary>
        /// This method is the call back to update the Curve
        /// </summary>
        /// <param name="d">The object</param>
        /// <param name="e">The dependency property change event argument</param>
        private static void OnConvertMatrixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rebuilds from the adorner of the current view model. With any other DataContext, a
            // matrix change has no effect until the next polyline change.
            var view = (VocalRegionView)d;
            var viewModel = view.DataContext as VocalRegionViewModel;

            if (viewModel != null)
            {
                view.TracePointsChanged(viewModel.Adorner, null);
            }
        }

        /// <summary>
        /// Gets or sets the convert Matrix
        /// </summary>
        public Matrix ConvertMatrix
        {
            get { return (Matrix)GetValue(ConvertMatrixProperty); }
            set { SetValue(ConvertMatrixProperty, value); }
        }
        /// <summary>
        /// Gets VisualAreaControl for which this ROI is being drawn.
        /// </summary>
        private VisualAreaControlBase VisualAreaControl
        {
            // The parent lookup is cached once found. A null result is not cached, so the lookup
            // repeats on the next access.
            get { return _areaControl ?? (_areaControl = Utility.GetParentObject<VisualAreaControlBase>(this)); }
        }
        /// <summary>
        /// The trace curve geometrey
        /// </summary>
        protected sealed override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }
        /// <summary>
        /// Constructs the instance of VocalRegionView
        /// </summary>
        public VocalRegionView()
        {
            this._points = new List<Point>();
            // The dashed pattern applies from construction, before any adorner reports its drawing
            // state.
            this._drawingIndicator=new DoubleCollection(new double[]{3,2});
            this.StrokeDashArray = this._drawingIndicator;
             _geometry = new StreamGeometry();
        }

        #endregion // Constructors
       

        #region Methods

        #region Method: OnPropertyChanged

        /// <summary>
        /// Invoked when effective property value changes. Overriden to track changes to the DataContext property.
        /// </summary>
        /// <param name="e">Event data that describes the property that changed, as well as old and new values.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) 
        {
            base.OnPropertyChanged(e);

            // Handlers move from the old view model's adorner to the new one, so a replaced
            // DataContext stops driving this view. The two direct calls bring the dash style and
            // outline in line with the new adorner at once.
            if (e.Property == DataContextProperty)
            {
                var vocalView = e.OldValue as VocalRegionViewModel;

                if (vocalView != null)
                {
                    if ( vocalView.Adorner != null)
                    {
                        
                        vocalView.Adorner.PolyLineChanged -= TracePointsChanged;
                        vocalView.Adorner.IsDrawingChanged -= OnAdornerIsDrawingChanged;
                    }
                }

                vocalView = e.NewValue as VocalRegionViewModel;

                if (vocalView != null)
                {
                    if (vocalView .Adorner != null)
                    {
                        vocalView.Adorner.PolyLineChanged += TracePointsChanged;
                        vocalView.Adorner.IsDrawingChanged += OnAdornerIsDrawingChanged;
                        OnAdornerIsDrawingChanged(vocalView.Adorner,null);
                        TracePointsChanged(vocalView.Adorner, null);
                    
                    }
                }
            }
        }

        #endregion   // Method: OnPropertyChanged

        #region Method: OnDrawingStateChanged

        private void OnAdornerIsDrawingChanged(object sender, EventArgs e)
        {
            // The sender must be a VocalRegion. The event argument is unused, which lets the
            // DataContext handler call this with null.
            var adorner = (VocalRegion) sender;
            
            if (adorner.EnableDrawCurve)
            {
                StrokeDashArray = _drawingIndicator;
            }
            else
            {
                StrokeDashArray = null;
            }
        }

        #endregion // Method: OnDrawingStateChanged

        #region Method: TracePointsChanged

        /// <summary>
        /// This method handles the change in scanImage Shape.TracePoints property, and updates the drawing.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event argument</param>
        private void TracePointsChanged(object sender, EventArgs e)
        {
            var vocalRegion = (VocalRegion)sender;
            // The geometry is cleared first, so an empty polyline leaves nothing drawn.
            _geometry.Clear();
            if (vocalRegion.PolyLine.Count > 0)
            {

                    _points.Clear();
                foreach (Point p in vocalRegion.PolyLine)
                    {
                        Point tranPoint = this.ConvertMatrix.Transform(p);
                        _points.Add(tranPoint);
                        
                    }
                    using (var context = _geometry.Open())
                    {
                        // Unfilled, closed figure starting at the first point. PolyLineTo lists
                        // that point again, which adds a zero-length segment before the closing
                        // edge.
                        context.BeginFigure(_points[0], false, true);
                        context.PolyLineTo(_points, true, true);
                        // Because of the Conditional attribute, this call and the evaluation of
                        // its arguments exist only in DEBUG builds. In other builds the outline is
                        // the only figure.
                        this.DrawVocalSampleLine(vocalRegion,context);
                    }
            }
        }
        /// <summary>
        /// Conditional drawing the VocalSampleLine
        /// </summary>
        /// <param name="vocalRegion">The vocal adorner</param>
        /// <param name="context">The canvas context</param>
        [Conditional("DEBUG")]
        private void DrawVocalSampleLine(VocalRegion vocalRegion, StreamGeometryContext context)
        {
            // Expects at least one sample point and a VisualAreaViewModel as the parent area's
            // DataContext. Unlike polyline points, each sample point goes through the view port's
            // Convert before ConvertMatrix. The open, unfilled figure starts at the first point,
            // and LineTo revisits it.
            var sampleLine=vocalRegion.VocalSamplePoints;
                var firstPoint = ((VisualAreaViewModel)VisualAreaControl.DataContext).VisualArea.ViewPort.Convert(sampleLine[0]);
                firstPoint= this.ConvertMatrix.Transform(firstPoint);
                context.BeginFigure(firstPoint, false, false);
                foreach (Point p in sampleLine)
                {
                    var tranPoint = ((VisualAreaViewModel)VisualAreaControl.DataContext).VisualArea.ViewPort.Convert(p);
                    var convertPoint = this.ConvertMatrix.Transform(tranPoint);
                    context.LineTo(convertPoint, true, false);
                  
                }
        }

        #endregion // Method: TracePointsChanged

        #endregion // Methods

       
    }
}
