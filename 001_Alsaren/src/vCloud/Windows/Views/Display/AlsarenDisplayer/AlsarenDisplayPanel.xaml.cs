/*
 * Draws AI detection results (bounding rectangles, dashed contour outlines, lesion-size
 * measurement lines and numbered labels) on the AICanvas overlay, scaling image-pixel coordinates
 * by _wRate and _hRate. OnDataContextChanged subscribes to the ImageDisplayerViewModel. Its
 * rectangle event runs OnAIRecetangleChanged, which filters objects through GetRectInfo, draws the
 * boxes and keeps the list in _lastAIRectInfos. Its outline event runs OnAIOutLineChanged, which
 * repaints contours, lines and labels. ShowMessage and Grid_MouseMove send numbered object
 * dictionaries to the page view model through UpdateVaidDescription. A canvas resize recomputes
 * the scale and repaints after a short delay on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Newtonsoft.Json.Linq;
using Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Models;
using Alsaren.Infrastructure.Utilities;
using Alsaren.IUS.Common.Log;
using vCloud.Windows.Displayers.AlsarenDisplayer;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using vCloud.Windows.Helpers;
using DicomPoint = System.Windows.Point;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using System.Windows.Ink;
using vCloud.Windows.Views.Display.AlsarenDisplayer.Comment;
using vCloud.Windows.Displayers;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public partial class AlsarenDisplayPanel : UserControl
    {
        private bool _isHideAiInfo = true;
        /// <summary>
        /// Objects kept by the last OnAIRecetangleChanged pass (every filtered object whose label
        /// is not Invalid). Their 1-based positions are the keys sent by ShowMessage and
        /// Grid_MouseMove, and their boxes are the hit-test targets.
        /// </summary>
        private List<DetectedObjectInfo> _lastAIRectInfos;
        /// <summary>
        /// Filtered result of GetRectInfo for the current frame; null means no data is loaded,
        /// which makes AICanvas_SizeChanged skip repainting.
        /// </summary>
        private List<DetectedObjectInfo> _currentAIRectInfos;

        /// <summary>
        /// Only assigned by ShowMessage and Grid_MouseMove from the enclosing window's DataContext,
        /// so it stays null until one of them finds that window; most callers guard it with ?.
        /// </summary>
        private AlsarenDisplayPageViewModel _displayPageViewModel { get; set; }
        /// <summary>
        /// Holds the DataContext as ImageDisplayerViewModel; OnAIOutLineChanged and
        /// OnAIRecetangleChanged read its IsHideAI flag.
        /// </summary>
        private ImageDisplayerViewModel viewModel;
        public AlsarenDisplayPanel()
        {
            InitializeComponent();
            // Starts as an empty list rather than null because ShowMessage and Grid_MouseMove read
            // it before any rectangle event may have arrived.
            _lastAIRectInfos = new List<DetectedObjectInfo>();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Detaches the three handlers from the previous view model before attaching them to the
        /// new one, so a reused panel does not keep reacting to events from a view model it no
        /// longer shows.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                viewModel = e.OldValue as ImageDisplayerViewModel;
                if (viewModel != null)
                {
                    viewModel.IsActiveChanged -= OnViewModelIsActiveChanged;
                    viewModel.AIRecetangleChanged -= OnAIRecetangleChanged;
                    viewModel.AIOutLineChanged -= OnAIOutLineChanged;
                }
            }
            if (e.NewValue != null)
            {
                // A DataContext of any other type leaves viewModel null and nothing subscribed.
                viewModel = e.NewValue as ImageDisplayerViewModel;
                
                if (viewModel != null)
                {
                    
                    viewModel.IsActiveChanged += OnViewModelIsActiveChanged;
                    viewModel.AIRecetangleChanged += OnAIRecetangleChanged;
                    viewModel.AIOutLineChanged += OnAIOutLineChanged;
                }
            }
        }

        /// <summary>
        /// Repaints outlines, measurement lines and number labels from _currentAIRectInfos when
        /// viewModel.IsHideAI is set; otherwise it clears the canvas and the description.
        /// Coordinates are scaled by the rates last set in OnAIRecetangleChanged or
        /// AICanvas_SizeChanged.
        /// </summary>
        private void OnAIOutLineChanged(object sender, EventArgs e)
        {
            if (viewModel.IsHideAI)
            {
                if (_currentAIRectInfos != null && _currentAIRectInfos.Count > 0)
                {
                    // Children are collected first and removed afterwards, because removing from
                    // Children while enumerating it throws. Number labels are removed too, since
                    // they are drawn again below.
                    List<UIElement> uIElements = new List<UIElement>();
                    foreach (UIElement item in AICanvas.Children)
                    {
                        if (item != null)
                        {
                            uIElements.Add(item);
                        }
                    }
                    foreach (var item in uIElements)
                    {
                        AICanvas.Children.Remove(item);
                    }
                    // The number increases for every item, including skeleton items that get an
                    // empty label, so number n is the nth entry of _currentAIRectInfos.
                    int index = 1;
                    foreach (var item in _currentAIRectInfos)
                    {
                        // Tracks the leftmost scaled contour point, where the number label is
                        // anchored; (-1,-1) marks that no point has been seen yet.
                        Point minXYPoint = new Point(-1, -1);
                        if (item.Contor != null && item.Contor.Count() > 0)
                        {
                            PointCollection pointCollection = new PointCollection();
                            foreach (var point in item.Contor)
                            {
                                // Contour points are in image pixels; multiplying by the rates
                                // maps them to canvas pixels, e.g. (100,50) with rates 2 and 1.5
                                // becomes (200,75).
                                Point newPoint = new Point(point.X * _wRate, point.Y * _hRate);
                                if (minXYPoint.X < 0 && minXYPoint.Y < 0)
                                {
                                    minXYPoint = newPoint;
                                }
                                else if (minXYPoint.X > newPoint.X)
                                {
                                    minXYPoint = newPoint;
                                }
                                pointCollection.Add(newPoint);
                            }
                            // Outlines are drawn only for labels ordered below Skeleton; skeleton
                            // contours still set the label anchor.
                            if (pointCollection.Count > 0 && item.Label < AILabelEnum.Skeleton)
                            {
                                Polygon polygon = new Polygon();
                                polygon.Stroke = GetBrushColor(item.Label); ;
                                polygon.StrokeThickness = 2;
                                polygon.StrokeDashArray = DoubleCollection.Parse("2,8");
                                polygon.Points = pointCollection;
                                AICanvas.Children.Add(polygon);
                            }
                        }
                        List<Point> lineLocationPoints = new List<Point>();
                        if (item.Descriptions != null)
                        foreach (var description in item.Descriptions)
                        {
                            // A LesionSize description is a JSON object; each key without "Pixel"
                            // gives one endpoint, with x read from the value's first child and y
                            // from the next child, scaled to canvas pixels.
                            if (description.DescriptionType.ToString() == "LesionSize")
                            {
                                foreach (KeyValuePair<string, JToken> keyValuePair in JObject.Parse(description.Description))
                                {
                                    if (!keyValuePair.Key.Contains("Pixel"))
                                    {
                                        int x = Convert.ToInt32(keyValuePair.Value.First.First);
                                        int y = Convert.ToInt32(keyValuePair.Value.First.Next.First);
                                        lineLocationPoints.Add(new Point(x * _wRate, y * _hRate));
                                    }
                                }
                            }
                        }
                        // Consecutive points are paired into measurement lines, so the order of
                        // the JSON keys decides which endpoints are joined.
                        SetLinePoint(lineLocationPoints, item.Label);
                        var brush = GetBrushColor(item.Label);
                        TextBlock label = new TextBlock();
                        label.Text = item.Label < AILabelEnum.Skeleton ? index.ToString() : "";
                        label.Foreground = brush;
                        label.FontSize = 25;
                        // The label sits 25 px left of the leftmost contour point; an item without
                        // a contour keeps the (-1,-1) anchor, so its label lands at (-26,-1).
                        Canvas.SetLeft(label, minXYPoint.X - 25);
                        Canvas.SetTop(label, minXYPoint.Y);
                        AICanvas.Children.Add(label);
                        index++;
                    }
                    // Collapses any Rectangle children and shows every other child.
                    foreach (var item in AICanvas.Children)
                    {
                        if (item is Rectangle)
                        {
                            ((UIElement)item).Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            ((UIElement)item).Visibility = Visibility.Visible;
                        }
                    }
                    // After repainting, the full numbered list is sent to the page view model.
                    ShowMessage();
                }
            }
            else
            {
                // Clearing sends a null dictionary with a length-per-pixel of 1, the same reset
                // call used throughout this class.
                _displayPageViewModel?.UpdateVaidDescription(null, 1);
                AICanvas.Children.Clear();
            }
        }

        /// <summary>
        /// Draws at most two dashed measurement lines from point pairs (0,1) and (2,3), each with a
        /// 10 px plus-shaped tick at both ends; fewer than two points draw nothing.
        /// </summary>
        private void SetLinePoint(List<Point> listPoint, AILabelEnum aILabel)
        {
            if (listPoint.Count > 1)
            {
                // Number of lines is min(2, count/2): 3 points give one line and the third point
                // is unused; 6 points give two lines and points 4 and 5 are unused.
                for (int i = 0; i < Math.Min(2, listPoint.Count / 2); i++)
                {
                    Path path = new Path();
                    path.Stroke = GetBrushColor(aILabel);
                    path.StrokeThickness = 1;
                    path.StrokeDashArray = DoubleCollection.Parse("2,9");
                    path.Data = new LineGeometry(listPoint[i * 2], listPoint[i * 2 + 1]);
                    AICanvas.Children.Add(path);

                    Path leftPath = new Path();
                    leftPath.Stroke = GetBrushColor(aILabel);
                    leftPath.StrokeThickness = 1;
                    // The two short segments at each endpoint reach 5 px either side horizontally
                    // and vertically, forming a cross centred on the point.
                    var leftEndPoint = new Point(listPoint[i * 2].X + 5, listPoint[i * 2].Y);
                    var leftStartPoint = new Point(listPoint[i * 2].X - 5, listPoint[i * 2].Y);
                    leftPath.Data = new LineGeometry(leftEndPoint, leftStartPoint);
                    AICanvas.Children.Add(leftPath);

                    leftPath = new Path();
                    leftPath.Stroke = GetBrushColor(aILabel);
                    leftPath.StrokeThickness = 1;
                    leftEndPoint = new Point(listPoint[i * 2].X, listPoint[i * 2].Y + 5);
                    leftStartPoint = new Point(listPoint[i * 2].X, listPoint[i * 2].Y - 5);
                    leftPath.Data = new LineGeometry(leftEndPoint, leftStartPoint);
                    AICanvas.Children.Add(leftPath);

                    Path rightPath = new Path();
                    rightPath.Stroke = GetBrushColor(aILabel);
                    rightPath.StrokeThickness = 1;
                    var rightEndPoint = new Point(listPoint[i * 2 + 1].X, listPoint[i * 2 + 1].Y + 5);
                    var rightStartPoint = new Point(listPoint[i * 2 + 1].X, listPoint[i * 2 + 1].Y - 5);
                    rightPath.Data = new LineGeometry(rightEndPoint, rightStartPoint);
                    AICanvas.Children.Add(rightPath);


                    rightPath = new Path();
                    rightPath.Stroke = GetBrushColor(aILabel);
                    rightPath.StrokeThickness = 1;
                    rightEndPoint = new Point(listPoint[i * 2 + 1].X + 5, listPoint[i * 2 + 1].Y);
                    rightStartPoint = new Point(listPoint[i * 2 + 1].X - 5, listPoint[i * 2 + 1].Y);
                    rightPath.Data = new LineGeometry(rightEndPoint, rightStartPoint);
                    AICanvas.Children.Add(rightPath);
                }
            }
        }
        /// <summary>
        /// Flattens the detected objects of all organ results into one list, keeping only objects
        /// worth showing; null results or null object lists yield an empty list, never null.
        /// </summary>
        private List<DetectedObjectInfo> GetRectInfo(AIDiagResultInfo aiResut)
        {
            List<DetectedObjectInfo> detectedObjectInfos = new List<DetectedObjectInfo>();
            if (aiResut.AIDiagResult != null && aiResut.AIDiagResult.OrganDiagResults != null)
            {
                foreach (var item in aiResut.AIDiagResult.OrganDiagResults)
                {
                    if (item.DetectedObjects != null)
                    {
                        foreach (var info in item.DetectedObjects)
                        {
                            // Kept when the label's numeric value is above zero and it has at
                            // least one description, or when the label is Skeleton or later
                            // regardless of descriptions.
                            bool pd = info.Label > 0 && info.Descriptions != null && info.Descriptions.Count() > 0;
                            bool pe = info.Label >= AILabelEnum.Skeleton;
                            if (pd || pe)
                            {
                                detectedObjectInfos.Add(info);
                            }
                        }
                    }
                }
            }
            return detectedObjectInfos;
        }

        /// <summary>
        /// Handles a new frame's AI result: it resets the canvas, recomputes the scale, draws a box
        /// for each non-skeleton object and chooses which numbered list, if any, to send to the
        /// page view model. Any exception is logged, not rethrown.
        /// </summary>
        private void OnAIRecetangleChanged(object sender, DrawAIRectangleInfo data)
        {
            try
            {
                // Old boxes are removed first so a frame with no objects leaves an empty canvas.
                AICanvas.Children.Clear();
                // A null payload clears all stored results, so later mouse moves find no boxes.
                if (data == null)
                {
                    _currentAIRectInfos = null;
                    _lastAIRectInfos.Clear();
                    _displayPageViewModel.UpdateVaidDescription(null, _lengthPerPixel);
                    return;
                }
                // Kept so AICanvas_SizeChanged can recompute the scale from the image size later.
                _imageData = data;
                _lengthPerPixel = data.LengthPerPixel;
                _currentAIRectInfos = GetRectInfo(data.AIDiagResultInfo);
                if (_currentAIRectInfos.Count > 0)
                {
                    // Rates map image pixels to canvas pixels, e.g. a 1024 px wide canvas over a
                    // 512 px image gives _wRate 2.
                    _wRate = AICanvas.ActualWidth / data.ImageWidth;
                    _hRate = AICanvas.ActualHeight / data.ImageHeight;
                    List<DetectedObjectInfo> newAiRectInfo = new List<DetectedObjectInfo>();
                    List<Tuple<SolidColorBrush, VcloudRectangle>> hasLabelRects = new List<Tuple<SolidColorBrush, VcloudRectangle>>();
                    foreach (var item in _currentAIRectInfos)
                    {
                        // Invalid objects are neither drawn nor numbered.
                        if (item.Label != AILabelEnum.Invalid)
                        {
                            var brush = GetBrushColor(item.Label);
                            VcloudRectangle rect = null;
                            rect = item.BondingBox;

                            // Added before the box check, so objects without a bounding box still
                            // take a number.
                            newAiRectInfo.Add(item);
                            if (rect != null)
                            {
                                // Boxes near an image edge are drawn at their own size; other
                                // boxes grow by 15 px on every side. For example, Left 200, Top
                                // 100, 50x40 in an 800 px wide image is drawn from (185,85) at
                                // 80x70 image pixels, then scaled.
                                bool hasLeftLabel = (rect.Left < 110) || ((data.ImageWidth - rect.Right) < 110) || rect.Top < 30 || rect.Bottom < 30;
                                double indexLabelRecLeft = hasLeftLabel ? rect.Left : (rect.Left - 15);
                                double indexLabelRecTop = hasLeftLabel ? rect.Top : (rect.Top - 15);
                                double indexLabelRecWidth = hasLeftLabel ? rect.Width : (rect.Width + 30);
                                double indexLabelRecHeight = hasLeftLabel ? rect.Height : (rect.Height + 30);
                                Rectangle rectangle = new Rectangle()
                                {
                                    Width = indexLabelRecWidth * _wRate,
                                    Height = indexLabelRecHeight * _hRate,
                                    Stroke = brush,
                                    StrokeThickness = 2
                                };
                                if (rectangle.Width > double.MaxValue)
                                {
                                    if (newAiRectInfo.Count > 0)
                                    {
                                        newAiRectInfo.RemoveAt(newAiRectInfo.Count - 1);
                                    }
                                }
                                else
                                {
                                    Canvas.SetLeft(rectangle, indexLabelRecLeft * _wRate);
                                    Canvas.SetTop(rectangle, indexLabelRecTop * _hRate);
                                    // Skeleton objects get no rectangle on the canvas but stay in
                                    // the numbered list.
                                    if (item.Label < AILabelEnum.Skeleton)
                                    {
                                        AICanvas.Children.Add(rectangle);
                                        hasLabelRects.Add(new Tuple<SolidColorBrush, VcloudRectangle>(brush, rect));
                                    }
                                }
                            }
                        }
                    }
                    _lastAIRectInfos = newAiRectInfo;
                    // On the last frame (Index equals FrameCount - 1), and only when IsHideAI is
                    // false, the boxes just drawn are cleared again.
                    if (data.AIDiagResultInfo.FrameCount - 1 == data.AIDiagResultInfo.Index)
                    {
                        if (!viewModel.IsHideAI)
                        {
                            _displayPageViewModel?.UpdateVaidDescription(null, 1);
                            AICanvas.Children.Clear();
                        }
                    }
                    else
                    {
                        // Keys are 1-based positions, matching the numbering used by ShowMessage
                        // and Grid_MouseMove.
                        Dictionary<int, DetectedObjectInfo> dicts = new Dictionary<int, DetectedObjectInfo>();
                        int i = 0;
                        foreach (var item in _lastAIRectInfos)
                        {
                            i++;
                            dicts.Add(i, item);
                        }
                        // The list is sent here only when every object is Skeleton or later; any
                        // other mix resets the description.
                        if (dicts != null && dicts.Count > 0 && dicts.Values.All(c => c.Label >= AILabelEnum.Skeleton))
                        {
                            _displayPageViewModel?.UpdateVaidDescription(dicts, _lengthPerPixel);
                        }
                        else
                        {
                            _displayPageViewModel?.UpdateVaidDescription(null, 1);
                        }
                    }
                }
                else
                {
                    _displayPageViewModel?.UpdateVaidDescription(null, 1);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and drawing stops; the canvas keeps whatever was added before
                // the failure.
                Logger.WriteLineError($"Draw AI Rectangle error: {ex}");
            }
        }
        /// <summary>
        /// Maps the label's numeric value to a stroke colour: 0–3 Lime, 4–7 Orange, 11 Orange, and
        /// every other value (8–10, 12 and up, negatives are below 8 so Lime) Lime.
        /// </summary>
        private SolidColorBrush GetBrushColor(AILabelEnum label)
        {
            SolidColorBrush brush = Brushes.Orange;
            if ((int)label < 8)
            {
                if ((int)label > 3)
                {
                    brush = Brushes.Orange;
                }
                else
                {
                    brush = Brushes.Lime;
                }
            }
            else if ((int)label == 11)
            {
                brush = Brushes.Orange;
            }
            else
            {
                brush = Brushes.Lime;
            }
            return brush;
        }
        /// <summary>
        /// A rate of 1 means image pixels equal canvas pixels until the first rectangle event sets
        /// the real scale.
        /// </summary>
        private double _wRate = 1;
        private double _hRate = 1;
        private DrawAIRectangleInfo _imageData;
        /// <summary>
        /// Sent with described objects; reset calls pass 1 instead.
        /// </summary>
        private double _lengthPerPixel;
        /// <summary>
        /// 获取index的坐标
        /// </summary>
        /// <returns></returns>
        private Tuple<double, double> GetIndexPosition(List<DetectedObjectInfo> newAiRectInfo, VcloudRectangle rect)
        {
            // Tries candidate label positions around the scaled box in order and returns the first
            // one that falls inside none of the given boxes: left of the top edge, left near the
            // bottom, right of the top edge, right near the bottom. The fallback is left of the
            // top edge, clamped to x ≥ 1.
            double x = rect.Left * _wRate - 20;
            double y = rect.Top * _hRate;
            // When the left-side x is not positive, the two left candidates are skipped and only
            // the right-side ones are tried.
            if (x > 0)
            {
                //1
                if (CheckPosition(new Point(x, y), newAiRectInfo))
                {
                    return new Tuple<double, double>(x, y);
                }
                //2
                y = Math.Max((rect.Top + rect.Height) * _hRate - 30, 1);
                if (CheckPosition(new Point(x, y), newAiRectInfo))
                {
                    return new Tuple<double, double>(x, y);
                }
                //3
                x = (rect.Left + rect.Width) * _wRate + 10;
                // If a position 10 px past the right edge would leave the canvas, the label moves
                // back onto the box's right edge.
                if(x > AICanvas.ActualWidth)
                {
                    x = (rect.Left + rect.Width) * _wRate;
                }
                y = Math.Max(rect.Top * _hRate - 5, 1);
                if (CheckPosition(new Point(x, y), newAiRectInfo))
                {
                    return new Tuple<double, double>(x, y);
                }
                //4
                y = Math.Max((rect.Top + rect.Height) * _hRate - 30, 1);
                if (CheckPosition(new Point(x, y), newAiRectInfo))
                {
                    return new Tuple<double, double>(x, y);
                }
            }
            else
            {
                //3
                x = (rect.Left + rect.Width) * _wRate + 10;
                if (x > AICanvas.ActualWidth)
                {
                    x = (rect.Left + rect.Width) * _wRate;
                }
                y = Math.Max(rect.Top * _hRate - 5, 1);
                if (CheckPosition(new Point(x, y), newAiRectInfo))
                {
                    return new Tuple<double, double>(x, y);
                }
                //4
                y = Math.Max((rect.Top + rect.Height) * _hRate - 30, 1);
                if (CheckPosition(new Point(x, y), newAiRectInfo))
                {
                    return new Tuple<double, double>(x, y);
                }
            }
            //5
            x = Math.Max(rect.Left * _wRate - 20, 1);
            y = rect.Top * _hRate;
            return new Tuple<double, double>(x, y);
        }

        /// <summary>
        /// Returns true when the point lies in none of the boxes (scaled by IsInRect); an empty
        /// list or items with null boxes never block a position.
        /// </summary>
        private bool CheckPosition(Point position,List<DetectedObjectInfo> newAiRectInfo)
        {
            foreach (var item in newAiRectInfo)
            {
                if (IsInRect(item.BondingBox, position))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When this panel becomes active, points the window's PresetComments panel at this panel's
        /// ImageControl, found through the enclosing AlsarenMultiDisplayPanel.
        /// </summary>
        private void OnViewModelIsActiveChanged(object sender, EventArgs eventArgs)
        {
            var imageDisplayerViewModel = DataContext as ImageDisplayerViewModel;
            if (imageDisplayerViewModel != null && imageDisplayerViewModel.IsActive)
            {
                var multiDisplayPanel = Utility.GetParentObject<AlsarenMultiDisplayPanel>(this);
                if (multiDisplayPanel != null)
                {
                    var commentPanel = FindChild<PresetComments>(multiDisplayPanel);
                    if (commentPanel != null)
                    {
                        commentPanel.ImageHolder = ImageControl;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree returning the first descendant of type T, never
        /// the parent itself; null when none exists or parent is null.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent)
            where T : DependencyObject
        {
            if (parent == null) return null;

            T childOfType = null;
            int childNumber = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childNumber; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child as T == null)
                {
                    childOfType = FindChild<T>(child);
                    if (childOfType != null)
                        break;
                }
                else
                {
                    childOfType = (T)child;
                    break;
                }
            }
            return childOfType;
        }
        /// <summary>
        /// 相似度,超过0.7视为一样，或者都包含，都不包含 0.9视为一样
        /// </summary>
        /// <param name="oldBoundingBox"></param>
        /// <param name="newBoundingBox"></param>
        /// <returns></returns>
        private bool CompareRect(VcloudRectangle oldBoundingBox, VcloudRectangle newBoundingBox)
        {
            // 计算交集区域
            double intersectionLeft = Math.Max(oldBoundingBox.Left, newBoundingBox.Left);
            double intersectionRight = Math.Min(oldBoundingBox.Left + oldBoundingBox.Width, newBoundingBox.Left + newBoundingBox.Width);
            double intersectionTop = Math.Max(oldBoundingBox.Top, newBoundingBox.Top);
            double intersectionBottom = Math.Min(oldBoundingBox.Top + oldBoundingBox.Height, newBoundingBox.Top + newBoundingBox.Height);
            // 计算交集面积
            double intersectionWidth = intersectionRight - intersectionLeft;
            double intersectionHeight = intersectionBottom - intersectionTop;

            // 如果是交集，计算交集占的比值
            if (intersectionWidth > 0 && intersectionHeight > 0)
            {
                // 计算两个方框的面积
                double area1 = oldBoundingBox.Width * oldBoundingBox.Height;
                double area2 = newBoundingBox.Width * newBoundingBox.Height;

                // 计算交集面积和并集面积
                double intersectionArea = intersectionWidth * intersectionHeight;
                // Containment is tested only as old containing new; then the intersection equals
                // the new area, so the ratio is area2/area1.
                double unionArea = area1 + area2 - intersectionArea;

                // 判断是否存在包含关系
                if (oldBoundingBox.Left <= newBoundingBox.Left &&
                    oldBoundingBox.Left + oldBoundingBox.Width >= newBoundingBox.Left + newBoundingBox.Width &&
                    oldBoundingBox.Top <= newBoundingBox.Top &&
                    oldBoundingBox.Top + oldBoundingBox.Height >= newBoundingBox.Top + newBoundingBox.Height)
                {
                    // 一个方框包含另一个方框，相似度较低
                    if (unionArea > 0 && Math.Round(((double)intersectionArea / unionArea), 2) > 0.7)
                    {
                        // Example: old 10x10 and new 8x10 at the same origin give 80/100 = 0.8,
                        // above 0.7, so the boxes match.
                        return true;
                    }
                }
                else if (unionArea > 0 && Math.Round(((double)intersectionArea / (Math.Max(area2, area1))), 2) > 0.9)
                {
                    // Example: old (0,0,10,10) and new (1,0,10,10) overlap 90, and 90/100 = 0.9 is
                    // not above 0.9, so they do not match.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the whole numbered list of _lastAIRectInfos to the page view model, or a reset
        /// when nothing is drawn.
        /// </summary>
        private void ShowMessage()
        {
            // The page view model is looked up from the enclosing window on each call and cached
            // for handlers that cannot reach the window.
            var window = UIHelper.FindVisualParent<AlsarenDisplayWindow>(this);
            if (window != null && window.DataContext != null)
            {
                var viewModel = window.DataContext as AlsarenDisplayPageViewModel;
                if (viewModel != null)
                {
                    _displayPageViewModel = viewModel;
                }
            }
            if (_displayPageViewModel != null)
            {
                // With an empty canvas, a reset is sent only if the previous update carried
                // objects, avoiding repeated reset calls.
                if (AICanvas.Children.Count == 0)
                {
                    if (_isLastHasAiRect)
                    {
                        _displayPageViewModel.UpdateVaidDescription(null, 1);
                        _isLastHasAiRect = false;
                    }
                    return;
                }
                if (_lastAIRectInfos.Count > 0)
                {
                    Dictionary<int, DetectedObjectInfo> dicts = new Dictionary<int, DetectedObjectInfo>();
                    int i = 0;
                    foreach (var item in _lastAIRectInfos)
                    {
                        i++;
                        dicts.Add(i, item);
                    }
                    _displayPageViewModel.UpdateVaidDescription(dicts, _lengthPerPixel);
                    _isLastHasAiRect = true;
                }
                else
                {
                    _displayPageViewModel.UpdateVaidDescription(null, 1);
                    _isLastHasAiRect = false;
                }
            }
        }
        /// <summary>
        /// Records whether the last update sent objects, so empty-canvas resets are sent once per
        /// transition.
        /// </summary>
        bool _isLastHasAiRect = false;
        /// <summary>
        /// Hit-tests the mouse against the stored boxes and sends only the objects under the
        /// pointer, keyed by their 1-based position in _lastAIRectInfos; elsewhere it sends a
        /// reset. An update is sent on every move over a non-empty canvas.
        /// </summary>
        private void Grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var window = UIHelper.FindVisualParent<AlsarenDisplayWindow>(this);
            if (window != null && window.DataContext != null)
            {
                var viewModel = window.DataContext as AlsarenDisplayPageViewModel;
                if (viewModel != null)
                {
                    _displayPageViewModel = viewModel;
                }
            }
            if(_displayPageViewModel != null)
            {
                if (AICanvas.Children.Count == 0)
                {
                    if (_isLastHasAiRect)
                    {
                        _displayPageViewModel.UpdateVaidDescription(null, 1);
                        _isLastHasAiRect = false;
                    }
                    return;
                }
                // The position is taken relative to AICanvas because IsInRect compares against
                // canvas-scaled boxes.
                Point point = e.GetPosition(AICanvas);
                var list = _lastAIRectInfos.Where(a => IsInRect(a.BondingBox, point)).ToList();
                if (list.Count > 0)
                {
                    Dictionary<int, DetectedObjectInfo> dicts = new Dictionary<int, DetectedObjectInfo>();
                    foreach (var item in list)
                    {
                        // Keys use the object's place in the full list, so an object keeps the
                        // same number shown by ShowMessage.
                        int index = _lastAIRectInfos.IndexOf(item);
                        dicts.Add(index + 1, item);
                    }
                    _displayPageViewModel.UpdateVaidDescription(dicts, _lengthPerPixel);
                    _isLastHasAiRect = true;
                }
                else
                {
                    _displayPageViewModel.UpdateVaidDescription(null, 1);
                    _isLastHasAiRect = false;
                }
            }
        }

        /// <summary>
        /// Scales the image-pixel box to canvas pixels and tests the point with inclusive edges,
        /// e.g. Left 100, Width 50 with _wRate 2 accepts x from 200 to 300; a null box never
        /// contains a point.
        /// </summary>
        private bool IsInRect(VcloudRectangle bondingBox, Point point)
        {
            if (bondingBox == null)
            {
                return false;
            }
            var left = bondingBox.Left * _wRate;
            var width = bondingBox.Width * _wRate;
            var top = bondingBox.Top * _hRate;
            var height = bondingBox.Height * _hRate;
            if (point.X >= left && point.X <= left + width &&
                point.Y >= top && point.Y <= top + height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hiding the overlay clears the description; showing it again re-sends the current list.
        /// </summary>
        private void AICanvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AICanvas.IsVisible)
            {
                ShowMessage();
            }
            else
            {
                _displayPageViewModel?.UpdateVaidDescription(null, 1);
            }
        }

        /// <summary>
        /// Recomputes the scale from the stored image size and repaints after the canvas is
        /// resized, except when its width equals the primary screen width.
        /// </summary>
        private void AICanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_imageData != null && _currentAIRectInfos != null &&
                AICanvas.ActualWidth != SystemParameters.PrimaryScreenWidth)
            {
                _wRate = AICanvas.ActualWidth / _imageData.ImageWidth;
                _hRate = AICanvas.ActualHeight / _imageData.ImageHeight;
                // The repaint waits 200 ms on a pool thread and then runs on the UI thread through
                // the Dispatcher, since canvas children may only be changed there. It goes through
                // OnAIOutLineChanged, so it repaints only when IsHideAI is set and does not redraw
                // the rectangles.
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(200);
                    this.Dispatcher.Invoke(() =>
                    {
                        OnAIOutLineChanged(null, null);
                    });
                });
            }
        }
    }
}
