/*
 * Draws AI detection results as an overlay on a canvas above an image. The view model in the data
 * context raises two events. The rectangle event caches the findings and the scale factors from
 * image pixels to canvas units. The outline event rebuilds the canvas shapes from that cache. Each
 * finding gets a dashed contour polygon, up to two dashed measurement lines with crosses at their
 * ends, and a number left of its contour, and a canvas resize replays both handlers so the overlay
 * is rescaled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using Alsaren.IUS.Common.Log;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Models;
using Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis;

namespace vCloud.Windows.Resources.AlsarenDisplayer
{
    /// <summary>
    /// ImageTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ImageTemplate : UserControl
    {
        /// <summary>
        /// 当前绘制的AI图元信息
        /// </summary>
        private List<DetectedObjectInfo> _currentAIRectInfos;

        /// <summary>
        /// 当前AI绘制信息
        /// </summary>
        private DrawAIRectangleInfo _drawAIRectangleInfo;

        /// <summary>
        /// 图像显示视图模型
        /// </summary>
        private ImageDisplayerViewModel _viewModel;

        /// <summary>
        /// 图像显示宽度比率
        /// </summary>
        private double _wRate;

        /// <summary>
        /// 图像显示高度比率
        /// </summary>
        private double _hRate;

        public ImageTemplate()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 数据更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Cached findings belong to the previous model, so the overlay and cache are dropped
            // before switching; otherwise old shapes would stay until the next event.
            AICanvas.Children.Clear();
            _drawAIRectangleInfo = null;
            _currentAIRectInfos = null;
            if (e.OldValue != null)
            {
                _viewModel = e.OldValue as ImageDisplayerViewModel;
                if (_viewModel != null)
                {
                    // Handlers are removed from the old model so it no longer drives this control
                    // after the switch.
                    _viewModel.AIRecetangleChanged -= OnAIRecetangleChanged;
                    _viewModel.AIOutLineChanged -= OnAIOutLineChanged;
                }
            }
            if (e.NewValue != null)
            {
                _viewModel = e.NewValue as ImageDisplayerViewModel;
                if (_viewModel != null)
                {
                    _viewModel.AIRecetangleChanged += OnAIRecetangleChanged;
                    _viewModel.AIOutLineChanged += OnAIOutLineChanged;
                }
            }
        }

        /// <summary>
        /// 当AI计算结果发生变化时
        /// </summary>
        /// <param name="data">AI绘制信息</param>
        private void OnAIRecetangleChanged(object sender, DrawAIRectangleInfo data)
        {
            try
            {
                // The raw data is kept even when null so that a canvas resize can replay this
                // handler with it.
                _drawAIRectangleInfo = data;
                if (data == null)
                {
                    _currentAIRectInfos = null;
                    return;
                }
                _currentAIRectInfos = GetRectInfo(data.AIDiagResultInfo);
                // Scale factors are refreshed only when there is something to draw; for example, a
                // 400-wide canvas over an 800-pixel-wide image gives 0.5, so pixel x 300 lands at
                // 150.
                if (_currentAIRectInfos.Count > 0)
                {
                    _wRate = this.AICanvas.ActualWidth / data.ImageWidth;
                    _hRate = AICanvas.ActualHeight / data.ImageHeight;
                }
            }
            catch (Exception e)
            {
                // Any failure is only logged; the event source does not see it.
                Logger.WriteLineError(string.Format("OnAIRecetangleChanged error in {0}: {1}",
                    nameof(ImageTemplate), e));
            }
        }

        /// <summary>
        /// 获取需要绘制的AI结果数据
        /// </summary>
        /// <param name="aiResut"></param>
        /// <returns></returns>
        private List<DetectedObjectInfo> GetRectInfo(AIDiagResultInfo aiResut)
        {
            // Flattens the per-organ detection lists into one list, skipping any level that is
            // null.
            List<DetectedObjectInfo> detectedObjectInfos = new List<DetectedObjectInfo>();
            if (aiResut.AIDiagResult != null)
            {
                if (aiResut.AIDiagResult.OrganDiagResults != null)
                {
                    foreach (AIDiagResultPerOrganInfo item in aiResut.AIDiagResult.OrganDiagResults)
                    {
                        if (item.DetectedObjects != null)
                        {
                            foreach (DetectedObjectInfo item1 in item.DetectedObjects)
                            {
                                // Only objects with a label above zero and at least one
                                // description are kept, so the drawing code can loop over
                                // Descriptions without a null check.
                                if (item1.Label > 0
                                    && item1.Descriptions != null && item1.Descriptions.Count() > 0)
                                {
                                    detectedObjectInfos.Add(item1);
                                }
                            }
                        }
                    }
                }
            }

            return detectedObjectInfos;
        }

        /// <summary>
        /// AI图元绘制颜色
        /// 标签高于Malign时为橙色，否则为绿色
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        private SolidColorBrush GetBrushColor(AILabelEnum label)
        {
            // Labels above Malign draw orange and the rest lime; one of the two branches always
            // replaces the initial value.
            System.Windows.Media.SolidColorBrush colorBrush = Brushes.Orange;
            if (label > AILabelEnum.Malign)
            {
                colorBrush = Brushes.Orange;
            }
            else if (label <= AILabelEnum.Malign)
            {
                colorBrush = Brushes.Lime;
            }
            return colorBrush;

        }
        /// <summary>
        /// AI轮廓线变化响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAIOutLineChanged(object sender, EventArgs e)
        {
            // Shapes are drawn only while the view model's IsHideAI flag is true; otherwise the
            // canvas is just emptied.
            if (_viewModel != null && _viewModel.IsHideAI)
            {
                // Each call rebuilds the whole overlay, so repeated events do not stack
                // duplicate shapes, and an image without findings shows none.
                AICanvas.Children.Clear();
                if (_currentAIRectInfos != null && _currentAIRectInfos.Count > 0)
                {
                    // Findings are numbered from 1 in list order, and the numbers are drawn as
                    // labels.
                    int i = 1;
                    foreach (DetectedObjectInfo item in _currentAIRectInfos)
                    {
                        // (-1,-1) marks that no contour point has been seen yet; if the item has
                        // no contour it stays there, and the number is placed at (-26, -1).
                        var startPoint = new Point(-1, -1);
                        #region 绘制AI轮廓
                        if (item.Contor != null && item.Contor.Count() > 0)
                        {
                            PointCollection points = new PointCollection();
                            // Each contour point is scaled to canvas units, and startPoint tracks
                            // the point with the smallest X, keeping the first on ties, as the
                            // anchor for the number.
                            foreach (var itemPoint in item.Contor)
                            {
                                var point = new Point(itemPoint.X * _wRate, itemPoint.Y * _hRate);
                                if (startPoint.X < 0 && startPoint.Y < 0)
                                {
                                    startPoint = point;
                                }
                                else
                                {
                                    if (startPoint.X > point.X)//取X最小值
                                    {
                                        startPoint = point;
                                    }
                                }

                                points.Add(point);
                            }
                            if (points.Count > 0)
                            {
                                Polygon polygon = new Polygon();
                                polygon.Stroke = GetBrushColor(item.Label);
                                polygon.StrokeThickness = 2;
                                // Dash values are multiples of the stroke thickness, so with
                                // thickness 2 this draws 4-unit dashes with 16-unit gaps.
                                polygon.StrokeDashArray = DoubleCollection.Parse("2,8");
                                polygon.Points = points;
                                AICanvas.Children.Add(polygon);
                            }
                        }
                        #endregion
                        #region 绘制关系线
                        List<Point> points1 = new List<Point>();
                        foreach (AIDiagnosisDescriptionInfo item2 in item.Descriptions)
                        {
                            // Only LesionSize descriptions supply measurement points, and their
                            // Description text is parsed as a Json.NET object.
                            if (item2.DescriptionType.ToString() == "LesionSize")
                            {
                                var descObj = Newtonsoft.Json.Linq.JObject.Parse(item2.Description);
                                foreach (var item3 in descObj)
                                {
                                    // Properties whose key contains Pixel are skipped. For every
                                    // other property, the first value of its first child token is
                                    // read as X and the first value of the next child as Y, then
                                    // scaled like the contour.
                                    if (!item3.Key.Contains("Pixel"))
                                    {
                                        var xObj = Convert.ToInt32(item3.Value.First.First);
                                        var yObj = Convert.ToInt32(item3.Value.First.Next.First);
                                        points1.Add(new Point(xObj * _wRate, yObj * _hRate));
                                    }
                                }
                            }
                        }
                        // Points are used in pairs, so their order in the JSON decides which
                        // endpoints are joined.
                        SetLinePoint(points1, item.Label);

                        #endregion

                        var color = GetBrushColor(item.Label);
                        TextBlock tb = new TextBlock();
                        tb.Text = i.ToString();
                        tb.Foreground = color;
                        tb.FontSize = 25;

                        // The number sits 25 units left of the leftmost contour point, level with
                        // it, in the finding's color.
                        Canvas.SetLeft(tb, startPoint.X - 25);
                        Canvas.SetTop(tb, startPoint.Y);
                        AICanvas.Children.Add(tb);
                        i++;

                    }
                }
            }
            else
            {
                AICanvas.Children.Clear();
            }
        }

        /// <summary>
        /// 绘制角点辅助线
        /// </summary>
        /// <param name="listPoint"></param>
        /// <param name="aILabel"></param>
        private void SetLinePoint(List<Point> listPoint, AILabelEnum aILabel)
        {
            // Joins points 0–1 and 2–3 with dashed lines and marks each endpoint with a 10-unit
            // cross, so at most two lines are drawn. With 3 points only the first pair is used
            // because 2*1+1 is not less than 3, and with 5 or more, points after the fourth are
            // ignored.
            if (listPoint.Count > 1)
            {
                for (int i = 0; i < 2 && 2 * i + 1 < listPoint.Count; i++)
                {
                    Path linePath = new Path();
                    linePath.Stroke = GetBrushColor(aILabel);
                    linePath.StrokeThickness = 1;
                    // At thickness 1 this gives 2-unit dashes with 9-unit gaps.
                    linePath.StrokeDashArray = DoubleCollection.Parse("2,9");
                    linePath.Data = new LineGeometry(listPoint[2 * i], listPoint[2 * i + 1]);
                    AICanvas.Children.Add(linePath);

                    Path linePath1 = new Path();
                    linePath1.Stroke = GetBrushColor(aILabel);
                    linePath1.StrokeThickness = 1;
                    // Each cross arm reaches 5 units to either side of the endpoint, once
                    // horizontally and once vertically.
                    var point = new Point(listPoint[2 * i].X + 5, listPoint[2 * i].Y);
                    var point1 = new Point(listPoint[2 * i].X - 5, listPoint[2 * i].Y);
                    linePath1.Data = new LineGeometry(point, point1);
                    AICanvas.Children.Add(linePath1);

                    linePath1 = new Path();
                    linePath1.Stroke = GetBrushColor(aILabel);
                    linePath1.StrokeThickness = 1;
                    var point2 = new Point(listPoint[2 * i].X, listPoint[2 * i].Y + 5);
                    var point3 = new Point(listPoint[2 * i].X, listPoint[2 * i].Y - 5);
                    linePath1.Data = new LineGeometry(point2, point3);
                    AICanvas.Children.Add(linePath1);

                    Path linePath2 = new Path();
                    linePath2.Stroke = GetBrushColor(aILabel);
                    linePath2.StrokeThickness = 1;
                    var point4 = new Point(listPoint[2 * i + 1].X, listPoint[2 * i + 1].Y + 5);
                    var point5 = new Point(listPoint[2 * i + 1].X, listPoint[2 * i + 1].Y - 5);
                    linePath2.Data = new LineGeometry(point4, point5);
                    AICanvas.Children.Add(linePath2);

                    linePath2 = new Path();
                    linePath2.Stroke = GetBrushColor(aILabel);
                    linePath2.StrokeThickness = 1;
                    var point6 = new Point(listPoint[2 * i + 1].X + 5, listPoint[2 * i + 1].Y);
                    var point7 = new Point(listPoint[2 * i + 1].X - 5, listPoint[2 * i + 1].Y);
                    linePath2.Data = new LineGeometry(point6, point7);
                    AICanvas.Children.Add(linePath2);


                }
            }

        }

        /// <summary>
        /// The rates depend on ActualWidth and ActualHeight, so the cached data is replayed first
        /// to recompute them, and only then is the overlay redrawn at the new scale.
        /// </summary>
        private void AICanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnAIRecetangleChanged(null, _drawAIRectangleInfo);
            OnAIOutLineChanged(null, null);
        }
    }
}
