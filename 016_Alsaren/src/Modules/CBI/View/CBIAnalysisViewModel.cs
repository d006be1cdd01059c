/*
 * Charts CBI analysis results. Each result the function adds is listed in Results and becomes two
 * line series: a filled one bound to RawPoints and an unfilled one bound to FitPoints. Axis 0 is
 * used as the X axis and axis 1 as the Y axis. While active, the view model listens to the
 * function's result changes and to the drawing style choice. Deactivation unhooks both handlers,
 * resets the axes and clears the series and results. Pinch gestures zoom the X axis around its
 * midpoint and horizontal drags pan it, both kept within the range AxisSetting saved while
 * unzoomed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Input;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;

using Alsaren.Presentation.Controls.CustomControls;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

using Alsaren.Services.InputServices;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.CBI.View
{
    public class CBIAnalysisViewModel : ModalUiViewModel
    {
        /// <summary>
        /// MaxYAxisValue caps the top of the Y axis. MinXAxisInterval is the smallest tick step
        /// zooming may reach, so zooming stops once the step would fall below 0.01.
        /// </summary>
        private const int MaxYAxisValue = 300;
        private const double MinXAxisInterval = 0.01;

        private readonly ObservableCollection<AnalysisResult> _results;

        private readonly CBIAnalysisFunction _function;
        private readonly ISeriesHost _seriesHost;

        /// <summary>
        /// The zoom factor accumulated relative to the unzoomed chart, where 1 means unzoomed.
        /// Panning needs a value above 1, and axis backups are taken only at 1.
        /// </summary>
        private double _currentScale;
        /// <summary>
        /// ResetAxises replaces the whole object, which discards any saved backup.
        /// </summary>
        private AxisSetting _axisSetting;

        public ChoicesViewModel<SelectionItem> DrawingStyle { get; private set; }

        public ReadOnlyObservableCollection<AnalysisResult> Results { get; private set; }

        public BoolViewModel CopySize { get; private set; }

        public CBIAnalysisViewModel(CBIAnalysisFunction function, ISeriesHost seriesHost)
        {
            _function = function;
            _seriesHost = seriesHost;

            _results = new ObservableCollection<AnalysisResult>();
            Results = new ReadOnlyObservableCollection<AnalysisResult>(_results);

            // The selected index is cast straight to DrawingStyle, so the order of these items
            // decides which enum value each one selects.
            DrawingStyle = new ChoicesViewModel<SelectionItem>(
                "DrawingStyle",
                0,
                new[]
                    {
                        new SelectionItem(0) { Description = "Rect" },
                        new SelectionItem(1) { Description = "Trace" },
                    });

            _axisSetting = new AxisSetting();
            CopySize = _function.CopyRectSize;
        }

        /// <summary>
        /// A scale other than 1 counts as a pinch and takes priority over translation. For example,
        /// scale 1.25 on view 0..10 raises _currentScale to 1.25 and narrows the view to 1..9. If
        /// the product falls below 1, the scale is clamped to 1 and the backed-up axes are
        /// restored. If ScaleXAxis refuses the change, the previous scale is kept.
        /// </summary>
        public void ExecuteManipulationCommand(ManipulationDeltaEventArgs e)
        {
            var xAxis = (LinearAxis)_seriesHost.Axes[0];

            var deltaX = e.DeltaManipulation.Scale.X;
            var deltaT = e.DeltaManipulation.Translation.X;

            if(!NumericTools.AlmostEquals(deltaX, 1.0))
            {
                var oldScale = _currentScale;

                _currentScale *= deltaX;
                if(_currentScale < 1)
                {
                    _currentScale = 1;

                    var yAxis = (LinearAxis)_seriesHost.Axes[1];
                    _axisSetting.Restore(xAxis, yAxis);
                }
                else
                {
                    var succeed = _axisSetting.ScaleXAxis(xAxis, deltaX);
                    if(!succeed)
                    {
                        _currentScale = oldScale;
                    }
                }
            }
            else if(!NumericTools.AlmostEquals(deltaT, 0.0) && _currentScale > 1)
            {
                // Dividing the pixel translation by the axis width gives a fraction of the span,
                // and the sign is flipped. A drag of 100 pixels on a 500-pixel axis gives a factor
                // of -0.2, which moves the view toward smaller X by a fifth of its span.
                _axisSetting.MoveXAxis(xAxis, -deltaT / xAxis.ActualWidth);
            }
        }

        public override void OnActive()
        {
            base.OnActive();

            // The scale is reset before the results are replayed so that UpdateAxis takes a fresh
            // backup.
            _currentScale = 1;

            _function.AnalysisResultsChanged += FunctionOnAnalysisResultsChanged;
            DrawingStyle.SelectItemChanged += DrawingStyleOnSelectItemChanged;

            // All current results are replayed as added items, which rebuilds the series that
            // OnDeActive cleared. The style handler is then called with nulls to push the current
            // selection to the function.
            FunctionOnAnalysisResultsChanged(
                null,
                new CollectionChangedArgs<AnalysisResult>(null, _function.AnalysisResults.ToList()));
            DrawingStyleOnSelectItemChanged(null, null);

            var cursorService = ServiceManager.Instance.GetService<ICursorService>();
            // When the cursor is hidden, the hard-keyboard service is asked to run the Cursor
            // action with value 0.
            if (!cursorService.ShowCursor)
            {
                var hardkeyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
                hardkeyboardService.ExecuteAction(ManagedParamIds.Cursor, 0);
            }
        }

        public override void OnDeActive()
        {
            base.OnDeActive();

            _function.AnalysisResultsChanged -= FunctionOnAnalysisResultsChanged;
            DrawingStyle.SelectItemChanged -= DrawingStyleOnSelectItemChanged;

            ResetAxises();

            _seriesHost.Series.Clear();
            _results.Clear();
        }

        private void DrawingStyleOnSelectItemChanged(object sender, EventArgs e)
        {
            var style = (DrawingStyle)DrawingStyle.SelectedIndex;
            _function.DrawingStyle = style;
        }

        private void FunctionOnAnalysisResultsChanged(
            object sender,
            CollectionChangedArgs<AnalysisResult> e)
        {
            // Series are matched to a removed result by DataContext reference. The loop runs
            // backwards so RemoveAt does not skip entries, and every series in the host is cast to
            // LineSeries.
            foreach(var removed in e.RemovedItems)
            {
                _results.Remove(removed);

                for(var i = _seriesHost.Series.Count - 1; i >= 0; i--)
                {
                    var series = (LineSeries)_seriesHost.Series[i];
                    if(series.DataContext == (object)removed)
                    {
                        _seriesHost.Series.RemoveAt(i);
                    }
                }
            }

            foreach(var added in e.AddedItems)
            {
                _results.Add(added);

                var rectSeries = new SimpleLineSeries {
                    DataContext = added,
                    DependentValuePath = "Y",
                    IndependentValuePath = "X",
                    Background = added.Indicator,
                    CanFillVertex = true,
                };
                rectSeries.SetBinding(
                    SimpleLineSeries.ItemsSourceProperty,
                    new Binding("RawPoints"));
                _seriesHost.Series.Add(rectSeries);

                // Only the raw-point series may set the X axis. UpdateAxis does so only when this
                // is the host's first series, so results added later keep the X range.
                UpdateAxis(added.RawPoints, true);

                var traceSeries = new SimpleLineSeries {
                    DataContext = added,
                    DependentValuePath = "Y",
                    IndependentValuePath = "X",
                    Background = added.Indicator,
                    CanFillVertex = false,
                };
                traceSeries.SetBinding(
                    SimpleLineSeries.ItemsSourceProperty,
                    new Binding("FitPoints"));
                _seriesHost.Series.Add(traceSeries);

                UpdateAxis(added.FitPoints, false);
            }

            // Once every series is gone, the axes return to automatic ranges.
            if (_seriesHost.Series.Count == 0)
            {
                ResetAxises();
            }
        }

        /// <summary>
        /// Setting Maximum, Minimum and Interval to null gives the ranges back to the chart. The
        /// new AxisSetting has no backup, so zoom and pan do nothing until the next Backup.
        /// </summary>
        private void ResetAxises()
        {
            _currentScale = 1;
            _axisSetting = new AxisSetting();

            var axis = (LinearAxis)_seriesHost.Axes[0];
            axis.Maximum = axis.Minimum = axis.Interval = null;

            axis = (LinearAxis)_seriesHost.Axes[1];
            axis.Maximum = axis.Minimum = axis.Interval = null;
        }

        private void UpdateAxis(Point[] points, bool updateAxisX)
        {
            // yAxisMin holds the top value, max Y plus 5 capped at 300. yAxisMax holds the bottom,
            // min Y floored at 0 and kept no higher than the top. They are passed to UpdateYAxis
            // in that order, so its max gets the top value.
            var yAxisMin = (int) Math.Min(MaxYAxisValue, points.Max(point => point.Y) + 5);
            // For Y values 12..140, the top is min(300, 145) = 145 and the bottom is min(145, 12)
            // = 12.
            var yAxisMax = (int) Math.Min(yAxisMin, Math.Max(0, points.Min(point => point.Y)));

            var yAxis = (LinearAxis)_seriesHost.Axes[1];

            try
            {
                // If this fails, the status text reports the failure, the values are logged, the Y
                // axis keeps its earlier setting and the X-axis step below still runs.
                _axisSetting.UpdateYAxis(yAxis, yAxisMax, yAxisMin);
            }
            catch (Exception ex)
            {
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("CBIAnalysisFailed");
                Logger.WriteLineError("AxisSetting.UpdateYAxis. Exception:{0}.{1}---Current Y axis setting: min:{2}, max:{3}, interval:{4}.{5}---Values to update y axis:{6}.",
                    ex, Environment.NewLine, yAxis.ActualMinimum, yAxis.ActualMaximum, yAxis.ActualInterval, Environment.NewLine, points.Select(p => p.Y).Aggregate(new System.Text.StringBuilder(), (builder, next) => builder.Append(next).Append(' ')));
            }

            var xAxis = (LinearAxis)_seriesHost.Axes[0];
            // The X range is whole numbers around the points. For X from 0.3 to 7.6, the axis
            // becomes 0..8 with interval 0.5.
            if(_seriesHost.Series.Count == 1 & updateAxisX)
            {
                var xAxisMax = Math.Ceiling(points.Max(point => point.X));
                var xAxisMin = Math.Floor(points.Min(point => point.X));

                xAxis.Minimum = xAxisMin;
                xAxis.Maximum = xAxisMax;
                xAxis.Interval = _axisSetting.GetIntervalFromSpan(xAxisMin, xAxisMax);
            }

            // Backups are taken only while unzoomed, so the saved range stays the full extent that
            // bounds later zooming and panning.
            if(_currentScale == 1)
            {
                _axisSetting.Backup(xAxis, yAxis);
            }
        }

        /// <summary>
        /// Holds the full X and Y ranges and intervals captured at scale 1, used to restore the
        /// axes and to bound zoom and pan. Until a backup exists, Restore and MoveXAxis do nothing
        /// and ScaleXAxis returns false.
        /// </summary>
        private class AxisSetting
        {
            private double _xAxisMax;
            private double _xAxisMin;
            private double _xAxisInterval;

            private double _yAxisMax;
            private double _yAxisMin;
            private double _yAxisInterval;

            private bool _hasBackup;

            public void Backup(LinearAxis xAxis, LinearAxis yAxis)
            {
                // The backup is skipped while any actual bound is unset, and any earlier backup
                // then stays in place.
                if(xAxis.ActualMaximum.HasValue &&
                   xAxis.ActualMinimum.HasValue &&
                   yAxis.ActualMaximum.HasValue &&
                   yAxis.ActualMinimum.HasValue)
                {
                    _xAxisMax = xAxis.ActualMaximum.Value;
                    _xAxisMin = xAxis.ActualMinimum.Value;
                    _xAxisInterval = xAxis.ActualInterval;

                    _yAxisMax = yAxis.ActualMaximum.Value;
                    _yAxisMin = yAxis.ActualMinimum.Value;
                    _yAxisInterval = yAxis.ActualInterval;

                    _hasBackup = true;
                }
            }

            public void Restore(LinearAxis xAxis, LinearAxis yAxis)
            {
                if(_hasBackup)
                {
                    xAxis.Maximum = _xAxisMax;
                    xAxis.Minimum = _xAxisMin;
                    xAxis.Interval = _xAxisInterval;

                    yAxis.Maximum = _yAxisMax;
                    yAxis.Minimum = _yAxisMin;
                    yAxis.Interval = _yAxisInterval;
                }
            }

            public void MoveXAxis(LinearAxis xAxis, double factor)
            {
                if(_hasBackup)
                {
                    var currentSpan = xAxis.ActualMaximum.Value - xAxis.ActualMinimum.Value;
                    var delta = currentSpan * factor;

                    // The edge moving outward is clamped to the backed-up limit and the span is
                    // kept. With backup 0..10, view 2..6 and delta -3, the minimum becomes max(0,
                    // -1) = 0 and the view becomes 0..4.
                    if(delta < 0)
                    {
                        xAxis.Minimum = Math.Max(_xAxisMin, xAxis.ActualMinimum.Value + delta);
                        xAxis.Maximum = xAxis.Minimum + currentSpan;
                    }
                    else
                    {
                        xAxis.Maximum = Math.Min(_xAxisMax, xAxis.ActualMaximum.Value + delta);
                        xAxis.Minimum = xAxis.Maximum - currentSpan;
                    }
                }
            }

            public bool ScaleXAxis(LinearAxis xAxis, double factor)
            {
                if(_hasBackup)
                {
                    // The span is divided by the factor around the current midpoint. A result that
                    // crosses a backed-up edge is shifted inside it with the new span kept. View
                    // 0..10 with factor 2 gives a span of 5 and the view 2.5..7.5, with interval
                    // 0.5.
                    var newSpan = (xAxis.ActualMaximum.Value - xAxis.ActualMinimum.Value)/factor;

                    var midPoint = (xAxis.ActualMaximum.Value + xAxis.ActualMinimum.Value)/2;
                    var newMin = midPoint - newSpan/2;
                    var newMax = midPoint + newSpan/2;

                    if(newMin < _xAxisMin)
                    {
                        newMin = _xAxisMin;
                        newMax = newMin + newSpan;
                    }
                    else if(newMax > _xAxisMax)
                    {
                        newMax = _xAxisMax;
                        newMin = newMax - newSpan;
                    }

                    // When the step would fall below 0.01 the axis is left unchanged and false is
                    // returned, and the caller then restores its scale.
                    var interval = GetIntervalFromSpan(newMin, newMax);
                    if(interval >= MinXAxisInterval)
                    {
                        xAxis.Minimum = newMin;
                        xAxis.Maximum = newMax;
                        xAxis.Interval = interval;
                        return true;
                    }
                }
                return false;
            }

            public void UpdateYAxis(LinearAxis yAxis, int min, int max)
            {
                // Integer division rounds each non-negative bound down to a multiple of 5, so 147
                // becomes 145 and 12 becomes 10.
                max = max / 5 * 5;
                min = min / 5 * 5;

                yAxis.Interval = null;
                // Existing bounds are only widened, so after several results the axis covers all
                // of them.
                if (yAxis.Maximum != null)
                {
                    yAxis.Maximum = Math.Max((double)yAxis.Maximum, max);
                }
                else
                {
                    yAxis.Maximum = max;
                }

                if (yAxis.Minimum != null)
                {
                    yAxis.Minimum = Math.Min((double)yAxis.Minimum, min);
                }
                else
                {
                    yAxis.Minimum = min;
                }
                // For 10..145, the span per tick is 13.5, which rounds to an interval of 10.
                yAxis.Interval = GetIntervalFromSpan((double)yAxis.Minimum, (double)yAxis.Maximum);
            }

            /// <summary>
            /// Picks a tick step near one tenth of the span, rounded to 1, 2 or 5 times a power of
            /// ten, or to tens above 10. A span of 0.3 gives 0.03 and is scaled up to 3, which
            /// becomes 2, so the result is 0.02. A span of 370 gives 37, which becomes 40. A zero
            /// or negative span gives 1.
            /// </summary>
            public double GetIntervalFromSpan(double min, double max)
            {
                var span = (max - min)/10;
                var multiplier = 1;
                while(span > 0 && span < 1)
                {
                    multiplier *= 10;
                    span *= 10;
                }

                if(span >= 10)
                {
                    span = ((int)Math.Round(span/10, 0))*10;
                }
                else if(span >= 5)
                {
                    span = 5;
                }
                else if(span >= 2)
                {
                    span = 2;
                }
                else
                {
                    span = 1;
                }

                return span/multiplier;
            }
        }
    }
}
