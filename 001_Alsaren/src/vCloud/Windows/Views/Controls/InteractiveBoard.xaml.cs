/*
 * A WPF control wrapping an InkCanvas where the user draws freehand ink, draws straight lines,
 * erases whole strokes, or only views. Strokes pass in and out as a JSON envelope whose Type is
 * "StrokeCollection" and whose Data holds the StrokeCollectionConverter text. Setting StrokesJson
 * replaces the canvas strokes. On mouse up or mouse leave, a snapshot of the strokes is serialized
 * on a background task into ViewModel.JsonData. BoardReadOnly and EditType set the canvas editing
 * mode and cursor, and the mouse handlers read _editType to decide whether to draw lines
 * themselves.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// InteractiveBoard.xaml 的交互逻辑
    /// </summary>
    public partial class InteractiveBoard : UserControl
    {
        /// <summary>
        /// Start point of the straight line in Line mode. It stays null until the first left press
        /// in that mode, and the mouse-move handler does nothing while it is null.
        /// </summary>
        private Point? _iniP;
        /// <summary>
        /// Backing field for EditType, which the mouse handlers read directly.
        /// </summary>
        private BoardEditType _editType;
        /// <summary>
        /// Used both to write strokes into the envelope and to read them back from it.
        /// </summary>
        public StrokeCollectionConverter StrokeConverter { get; }
        /// <summary>
        /// Taken from the DataContext when it becomes an InteractiveBoardViewModel. While it is
        /// null, stroke changes are not pushed out.
        /// </summary>
        public InteractiveBoardViewModel ViewModel { get; private set; }
        public static readonly DependencyProperty BoardReadOnlyProperty =
        DependencyProperty.Register("BoardReadOnly", typeof(bool), typeof(InteractiveBoard),
        new PropertyMetadata(false, OnBoardReadOnlyPropertyChanged));
        public bool BoardReadOnly
        {
            get { return (bool)GetValue(BoardReadOnlyProperty); }
            set { SetValue(BoardReadOnlyProperty, value); }
        }

        /// <summary>
        /// Turning read-only off always returns the board to Ink mode, so an earlier Line or Erase
        /// choice is not restored.
        /// </summary>
        private static void OnBoardReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is InteractiveBoard board)
            {
                if ((bool)e.NewValue)
                {
                    board.Inkcanvas.EditingMode = InkCanvasEditingMode.None;
                    board.EditType = BoardEditType.ReadOnly;
                }
                else
                {
                    board.Inkcanvas.EditingMode = InkCanvasEditingMode.Ink;
                    board.EditType = BoardEditType.Ink;
                }
            }
        }
        public static readonly DependencyProperty InkColorProperty =
            DependencyProperty.Register("InkColor", typeof(Color), typeof(InteractiveBoard),
            new PropertyMetadata(Colors.Black, OnInkColorPropertyChanged));
        public Color InkColor
        {
            get { return (Color)GetValue(InkColorProperty); }
            set { SetValue(InkColorProperty, value); }
        }
        /// <summary>
        /// Only the canvas's default drawing attributes change, which new strokes clone, so strokes
        /// already drawn keep their old color.
        /// </summary>
        private static void OnInkColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is InteractiveBoard board)
            {
                Color newColor = (Color)e.NewValue;
                if (board.InkColor != newColor ||
                    board.Inkcanvas.DefaultDrawingAttributes.Color != newColor)
                {
                    board.Inkcanvas.DefaultDrawingAttributes.Color = newColor;
                }
            }
        }

        /// <summary>
        /// The default is an empty string, which ConvertToStrokeCollection turns into null.
        /// </summary>
        public static readonly DependencyProperty StrokesJsonProperty =
            DependencyProperty.Register("StrokesJson", typeof(string), typeof(InteractiveBoard),
            new PropertyMetadata(string.Empty, OnStrokesJsonPropertyChanged));
        public string StrokesJson
        {
            get { return (string)GetValue(StrokesJsonProperty); }
            set { SetValue(StrokesJsonProperty, value); }
        }
        private static void OnStrokesJsonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is InteractiveBoard board)
            {
                string newJsonData = (string)e.NewValue;
                // Comparing against the current strokes' serialization skips reloading when the
                // incoming text is exactly what this control produced, such as the view model
                // echoing JsonData back.
                if (board.GetStrokesJson(board.Inkcanvas.Strokes) != newJsonData)
                {
                    var strokes = board.ConvertToStrokeCollection(newJsonData);
                    // Blank, unparsable or wrongly typed JSON clears the board instead of keeping
                    // the old strokes.
                    if (strokes == null)
                    {
                        board.Inkcanvas.Strokes.Clear();
                    }
                    else
                    {
                        board.Inkcanvas.Strokes = strokes;
                    }
                }
            }
        }
        public BoardEditType EditType
        {
            get { return _editType; }
            set
            {
                // Assigning the current value does nothing, so the canvas is not reconfigured.
                if (_editType != value)
                {
                    _editType = value;
                    switch (_editType)
                    {
                        case BoardEditType.Ink:
                            Inkcanvas.EditingMode = InkCanvasEditingMode.Ink;
                            Inkcanvas.UseCustomCursor = true;
                            Inkcanvas.Cursor = Cursors.Pen;
                            break;
                        case BoardEditType.Line:
                            // The InkCanvas collects no ink here, and the mouse handlers below
                            // build the line strokes instead.
                            Inkcanvas.EditingMode = InkCanvasEditingMode.None;
                            Inkcanvas.UseCustomCursor = true;
                            Inkcanvas.Cursor = Cursors.Cross;
                            break;
                        case BoardEditType.Erase:
                            // EraseByStroke removes each touched stroke whole rather than cutting
                            // it.
                            Inkcanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
                            Inkcanvas.UseCustomCursor = false;
                            break;
                        case BoardEditType.ReadOnly:
                        default:
                            Inkcanvas.EditingMode = InkCanvasEditingMode.None;
                            Inkcanvas.UseCustomCursor = false;
                            break;
                    }
                }
            }
        }
        public InteractiveBoard()
        {
            InitializeComponent();
            StrokeConverter = new StrokeCollectionConverter();
            EditType = BoardEditType.Ink;
            // The mode is set directly as well, so the canvas starts in Ink mode even if the
            // EditType setter skipped because the value was already Ink.
            Inkcanvas.EditingMode = InkCanvasEditingMode.Ink;
            // Seeds InkColor from the canvas so the property and the drawing attributes start out
            // equal.
            InkColor = Inkcanvas.DefaultDrawingAttributes.Color;
            Inkcanvas.MouseLeftButtonDown += OnInkcanvasMouseLeftButtonDown;
            Inkcanvas.MouseMove += OnInkcanvasMouseMove;
            // Mouse leave and mouse up both publish the strokes, so a drag that ends outside the
            // canvas is still reported.
            Inkcanvas.MouseLeave += OnInkcanvasStrokesChanged;
            Inkcanvas.MouseUp += OnInkcanvasStrokesChanged;
        }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is InteractiveBoardViewModel vm)
            {
                ViewModel = vm;
            }
        }

        /// <summary>
        /// In Line mode a press adds a zero-length two-point stroke at the press point, which the
        /// mouse-move handler then replaces as the line grows.
        /// </summary>
        private void OnInkcanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_editType == BoardEditType.Line)
            {
                _iniP = e.GetPosition(Inkcanvas);
                var stylusPoints = new List<Point>
                {
                    new Point(_iniP.Value.X,_iniP.Value.Y),
                    new Point(_iniP.Value.X,_iniP.Value.Y)
                };
                // The attributes are cloned so that later color changes leave this stroke as it
                // is.
                var stroke = new Stroke(new StylusPointCollection(stylusPoints))
                {
                    DrawingAttributes = Inkcanvas.DefaultDrawingAttributes.Clone()
                };
                Inkcanvas.Strokes.Add(stroke);
            }
        }

        /// <summary>
        /// Each move while the button is held replaces the preview. For example, after a press at
        /// (10,10), moving to (50,20) removes the last stroke (10,10)-(10,10) and adds
        /// (10,10)-(50,20), and moving on to (60,30) swaps that for (10,10)-(60,30).
        /// </summary>
        private void OnInkcanvasMouseMove(object sender, MouseEventArgs e)
        {
            if (_editType == BoardEditType.Line && e.LeftButton == MouseButtonState.Pressed && _iniP.HasValue)
            {
                var endPoint = e.GetPosition(Inkcanvas);
                var stylusPoints = new List<Point>
                        {
                            new Point(_iniP.Value.X,_iniP.Value.Y),
                            new Point(endPoint.X,endPoint.Y)
                        };
                var stroke = new Stroke(new StylusPointCollection(stylusPoints))
                {
                    DrawingAttributes = Inkcanvas.DefaultDrawingAttributes.Clone()
                };
                if (Inkcanvas.Strokes.Count > 0)
                {
                    var lastStroke = Inkcanvas.Strokes[Inkcanvas.Strokes.Count - 1];
                    // Only a two-point last stroke starting at the press point counts as the
                    // preview, so earlier ink with other points is left alone.
                    if (lastStroke.StylusPoints.Count == 2 &&
                        lastStroke.StylusPoints[0].X == _iniP.Value.X &&
                        lastStroke.StylusPoints[0].Y == _iniP.Value.Y)
                    {
                        Inkcanvas.Strokes.Remove(lastStroke);
                    }
                }
                Inkcanvas.Strokes.Add(stroke);
            }
        }
        /// <summary>
        /// Runs on every mouse up or leave, even when nothing changed, and is skipped in ReadOnly
        /// mode or when no view model is set.
        /// </summary>
        private void OnInkcanvasStrokesChanged(object sender, EventArgs e)
        {
            if (_editType != BoardEditType.ReadOnly && ViewModel != null)
            {
                // A clone is serialized so the background task works on a snapshot rather than on
                // the live collection the UI thread keeps changing.
                var strokes = Inkcanvas.Strokes.Clone();
                System.Threading.Tasks.Task.Run(() =>
                {
                    ViewModel.JsonData = GetStrokesJson(strokes);
                });
            }
        }
        /// <summary>
        /// OnStrokesJsonPropertyChanged compares against text in exactly this form, so the spacing
        /// and field order here decide whether an incoming value is treated as unchanged.
        /// </summary>
        private string GetStrokesJson(StrokeCollection strokes)
        {
            return "{\"Type\": \"StrokeCollection\"," +
                        "\"Data\": \"" + StrokeConverter.ConvertToString(strokes) + "\"}";
        }

        /// <summary>
        /// Returns null for blank text or a Type other than "StrokeCollection". A missing key or
        /// JSON that is not an object throws inside the try, so it is logged and also yields null.
        /// </summary>
        private StrokeCollection ConvertToStrokeCollection(string jsonData)
        {
            if (!string.IsNullOrWhiteSpace(jsonData))
            {
                try
                {
                    JObject data = (JObject)JsonConvert.DeserializeObject(jsonData);
                    if (((JObject)data)["Type"].ToString() == "StrokeCollection")
                    {
                        return (StrokeCollection)StrokeConverter.ConvertFrom(null, null, ((JObject)data)["Data"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(string.Format("JsonConvert Convert ex:{0}", ex));
                }
            }
            return null;
        }
    }
}
