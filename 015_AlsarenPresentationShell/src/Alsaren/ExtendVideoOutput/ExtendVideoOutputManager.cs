/*
 * Mirrors the main display onto an extra video-output monitor in a borderless, topmost window.
 * Named layouts are read from a theme-specific INI file and give the output size, worksheet row
 * and title heights, and OB graph column widths and font sizes; system settings choose which
 * layout applies. Outside debug mode, a one-second idle-priority timer counts screens, finds a
 * monitor that matches the layout size, records its bounds and arms a delayed start, which calls
 * Start to size and show the window; Stop hides it again. Changes in the top UI decide which part
 * of the shared RelayoutControl is visible. All state is static, and Initialize must run before
 * any handler, timer tick or Start, because they all use the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Modules.MeasureModule.View.OBGraphs;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Presentation.Shell.ExtendVideoOutput;
using Alsaren.Presentation.Shell.MeasureModule.OBTables;
using Alsaren.Presentation.Shell.MeasureModule.WorkSheets;
using Alsaren.Services.StorageVolumeService.Utilities;
using Alsaren.Services.SystemServices;

namespace Alsaren.ExtendVideoOutput
{
    /// <summary>
    /// Every member is static, so the application has one video output window and one layout at a
    /// time.
    /// </summary>
    public class ExtendVideoOutputManager
    {
        /// <summary>
        /// One named output format. The constructor first applies built-in defaults chosen by name,
        /// then values from an INI section can override them property by property.
        /// </summary>
        private class ExtendVideoOutputLayout : INamedObject<string>
        {
            public string Name { get; private set; }

            /// <summary>
            /// Pixel size of the output monitor. It is used to find the matching monitor and
            /// becomes the width and height of the control.
            /// </summary>
            public Int32Size OutputSize { get; private set; }
            public double WorkSheetRowHeight { get; private set; }
            public double WorkSheetTitleHeight { get; private set; }
            public double WorkSheetFontSize { get; private set; }

            /// <summary>
            /// Widths of the first and third item columns in the OB bar graph. Start passes them to
            /// ObBarGraph.LeftColumnWidthProperty and RightColumnWidthProperty.
            /// </summary>
            public GridLength ObGraphBarItemsColumn1Width { get; private set; }
            public GridLength ObGraphBarItemsColumn3Width { get; private set; }
            public double ObGraphFontSize { get; private set; }

            /// <summary>
            /// Applies only the built-in defaults for this name. OnVideoOutputSettingChanged uses
            /// it as a fallback when no loaded layout has the requested name.
            /// </summary>
            public ExtendVideoOutputLayout(string name)
            {
                Name = name;
                Initialize();
            }

            /// <summary>
            /// The section name picks the starting defaults. Update then overwrites only the keys
            /// it recognises; any other key in the section is ignored.
            /// </summary>
            public ExtendVideoOutputLayout(ParamDefaultValueSection layoutSection)
                : this(layoutSection.Name)
            {
                Update(layoutSection);
            }

            /// <summary>
            /// Names are compared exactly. "800x600" and "SVGA(800x600)" share one set of values,
            /// and "NTSC(720x480)" has its own. Any other name, including an unknown or null one,
            /// gets 720x576 with a worksheet font of 14.
            /// </summary>
            private void Initialize()
            {
                if (Name == "800x600" || Name == "SVGA(800x600)")
                {
                    OutputSize = new Int32Size(800, 600);
                    WorkSheetTitleHeight = 41;
                    WorkSheetRowHeight = 37;
                    ObGraphBarItemsColumn1Width = new GridLength(130);
                    ObGraphBarItemsColumn3Width = new GridLength(120);
                    ObGraphFontSize = 15;
                    WorkSheetFontSize = 14;
                }
                else if (Name == "NTSC(720x480)")
                {
                    OutputSize = new Int32Size(720, 480);
                    WorkSheetTitleHeight = 30;
                    WorkSheetRowHeight = 36;
                    ObGraphBarItemsColumn1Width = new GridLength(120);
                    ObGraphBarItemsColumn3Width = new GridLength(120);
                    ObGraphFontSize = 14;
                    WorkSheetFontSize = 12;
                }
                else
                {
                    OutputSize = new Int32Size(720, 576);
                    WorkSheetTitleHeight = 30;
                    WorkSheetRowHeight = 36;
                    ObGraphBarItemsColumn1Width = new GridLength(120);
                    ObGraphBarItemsColumn3Width = new GridLength(120);
                    ObGraphFontSize = 14;
                    WorkSheetFontSize = 14;
                }
            }

            /// <summary>
            /// Keys must match exactly, including case. A value that fails to parse returns the
            /// current property value, so the default from Initialize stays. For example,
            /// "WorkSheetRowHeight=abc" in an 800x600 section leaves 37.
            /// </summary>
            private void Update(ParamDefaultValueSection layoutSection)
            {
                foreach (var kp in layoutSection.Parameters)
                {
                    switch (kp.Key)
                    {
                        case "OutputSize":
                            OutputSize = ParseValue(kp.Value, OutputSize);
                            break;
                        case "WorkSheetRowHeight":
                            WorkSheetRowHeight = ParseValue(kp.Value, WorkSheetRowHeight);
                            break;
                        case "WorkSheetTitleHeight":
                            WorkSheetTitleHeight = ParseValue(kp.Value, WorkSheetTitleHeight);
                            break;
                        case "WorkSheetFontSize":
                            WorkSheetFontSize = ParseValue(kp.Value, WorkSheetFontSize);
                            break;
                        case "ObGraphBarItemsColumn1Width":
                            ObGraphBarItemsColumn1Width = ParseValue(kp.Value, ObGraphBarItemsColumn1Width);
                            break;
                        case "ObGraphBarItemsColumn3Width":
                            ObGraphBarItemsColumn3Width = ParseValue(kp.Value, ObGraphBarItemsColumn3Width);
                            break;
                        case "ObGraphFontSize":
                            ObGraphFontSize = ParseValue(kp.Value, ObGraphFontSize);
                            break;
                    }
                }
            }

            /// <summary>
            /// Returns the default when the text is null, empty or not a number. Double.TryParse
            /// here uses the current culture's number format, so "37.5" gives 37.5 and "abc" gives
            /// the default.
            /// </summary>
            private static double ParseValue(string parameter, double defaultValue)
            {
                bool isSuccess = false;
                double value = Double.NaN;
                try
                {
                    if (!string.IsNullOrEmpty(parameter) && Double.TryParse(parameter, out value))
                    {
                        isSuccess = true;
                    }
                }
                catch (Exception)
                {
                    isSuccess = false;
                }

                return isSuccess ? value : defaultValue;
            }

            /// <summary>
            /// Splits on a lowercase "x" and drops empty parts, so exactly two numbers are needed.
            /// "800x600" gives 800 by 600, while "800X600" or "x600" give the default.
            /// </summary>
            private static Size ParseValue(string parameter, Size defaultValue)
            {
                bool isSuccess = false;
                Size value = Size.Empty;
                if (!string.IsNullOrEmpty(parameter))
                {
                    try
                    {
                        var values = parameter.Split(new string[] { "x" }, StringSplitOptions.RemoveEmptyEntries);
                        double width;
                        double height;
                        if (values.Length == 2 &&
                            Double.TryParse(values[0], out width) &&
                            Double.TryParse(values[1], out height))
                        {
                            value = new Size(width, height);
                            isSuccess = true;
                        }
                    }
                    catch (Exception)
                    {
                        isSuccess = false;
                    }
                }

                return isSuccess ? value : defaultValue;
            }

            /// <summary>
            /// Works like the Size overload but parses integers. "720x576" gives 720 by 576;
            /// "720.5x576" fails int.TryParse and returns the default.
            /// </summary>
            private static Int32Size ParseValue(string parameter, Int32Size defaultValue)
            {
                bool isSuccess = false;
                Int32Size value = Int32Size.Empty;
                if (!string.IsNullOrEmpty(parameter))
                {
                    try
                    {
                        var values = parameter.Split(new string[] { "x" }, StringSplitOptions.RemoveEmptyEntries);
                        int width;
                        int height;
                        if (values.Length == 2 &&
                            int.TryParse(values[0], out width) &&
                            int.TryParse(values[1], out height))
                        {
                            value = new Int32Size(width, height);
                            isSuccess = true;
                        }
                    }
                    catch (Exception)
                    {
                        isSuccess = false;
                    }
                }

                return isSuccess ? value : defaultValue;
            }

            /// <summary>
            /// GridLengthConverter accepts text such as "120", "Auto" or "2*". An invalid string
            /// makes ConvertFrom throw; the exception is caught and the default is returned.
            /// </summary>
            private static GridLength ParseValue(string parameter, GridLength defaultValue)
            {
                bool isSuccess = false;
                GridLength value = GridLength.Auto;
                if (!string.IsNullOrEmpty(parameter))
                {
                    try
                    {
                        GridLengthConverter converter = new GridLengthConverter();
                        value = (GridLength)converter.ConvertFrom(parameter);
                        isSuccess = true;
                    }
                    catch (Exception)
                    {
                        isSuccess = false;
                    }
                }

                return isSuccess ? value : defaultValue;
            }
        }

        /// <summary>
        /// The output window. It registers itself with MonitorConfiguration when it is built;
        /// UpdateLocation moves it to the origin of the recorded output screen.
        /// </summary>
        class VideoOutWindow : Window, ILocationUpdater
        {
            public VideoOutWindow()
            {
                MonitorConfiguration.AddWindow(this);
            }

            public void UpdateLocation()
            {
                // After Stop clears the recorded screen, a location update leaves the window where
                // it is.
                if (_videoOutPutScreen.HasValue)
                {
                    Int32Rect location = _videoOutPutScreen.Value;
                    Left = location.X;
                    Top = location.Y;
                }
            }
        }

        /// <summary>
        /// True from a successful Start until Stop. Both methods check it, so repeated calls do
        /// nothing.
        /// </summary>
        static bool _windowLaunched;
        static Window _videoOutputWindow;
        static RelayoutControl _extendVideoOutputControl;
        static ExtendVideoOutputLayout Layout { get; set; }

        /// <summary>
        /// ApplicationIdle priority means ticks run only when the dispatcher has no higher-priority
        /// work.
        /// </summary>
        static readonly DispatcherTimer CheckTimer =
          new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        /// <summary>
        /// Screen count seen on the previous tick. A change while three or more screens are present
        /// forces a Stop so the window is placed again.
        /// </summary>
        static int _monitorCounts = 0;
        /// <summary>
        /// Where the output window goes. It is set by a timer tick or by debug mode and cleared by
        /// Stop; Start does nothing while it is null.
        /// </summary>
        static Int32Rect? _videoOutPutScreen;
        static bool _isDebug = false;
        /// <summary>
        /// Layouts loaded from the INI file. OnVideoOutputSettingChanged looks them up by name.
        /// </summary>
        static readonly NamedList<ExtendVideoOutputLayout> AvailableLayouts = new NamedList<ExtendVideoOutputLayout>(null, 4);

        /// <summary>
        /// Postpones Start after a monitor is found. While it is pending, timer ticks return early.
        /// </summary>
        static DelayAction _delayStart;

        /// <summary>
        /// The order matters. Layouts load before the first OnVideoOutputSettingChanged call so
        /// Layout can be resolved. The transforms exist before the scale and translate handlers
        /// write to them. The window exists before Start needs it.
        /// </summary>
        public static void Initialize(Alsaren.Modules.StatusInfoModule.View.ViewModels.TitlebarViewModel titleBar,
            Alsaren.Modules.StatusInfoModule.View.ViewModels.StatusbarViewModel statusBar,
            Alsaren.Modules.Common.ViewModels.InfoWindowViewModel infoDisplay,
            FrameworkElement imageCanvas, ResultsControlVM resultsVM)
        {
            _isDebug = ResourceManager.GetValue("VideoOutput", "DebugMode", false);
            Logger.WriteLineInfo("DebugMode:{0}", _isDebug);

            // The timeout comes from the VideoOutput settings, with 2000 as the default. When it
            // elapses, WaitForDisplaySettingChangeTimeOut calls Start.
            _delayStart = new DelayAction(
                ResourceManager.GetValue("VideoOutput", "WaitForChangeDisplaySettingTimeOut", 2000),
                DispatcherPriority.Background,
                WaitForDisplaySettingChangeTimeOut,
                null);

            var layouts = LoadLayouts();
            AvailableLayouts.Clear();
            AvailableLayouts.AddRange(layouts);

            var settingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var parameter = settingManager.Parameters.GetItem<StringParameter>("S-VideoOutputSize");
            parameter.ValueChanged += OnVideoOutputSettingChanged;
            parameter = settingManager.Parameters.GetItem<StringParameter>("S-VideoResolution");
            parameter.ValueChanged += OnVideoOutputSettingChanged;
            parameter = settingManager.Parameters.GetItem<StringParameter>("VideoOutputAdapter");
            parameter.ValueChanged += OnVideoOutputSettingChanged;
            // Called once directly so Layout is set before anything reads it. _windowLaunched is
            // still false at this point, so the call only chooses a layout.
            OnVideoOutputSettingChanged(null, EventArgs.Empty);

            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _extendVideoOutputControl = new RelayoutControl(probeManager);

            if (_isDebug)
            {
                _extendVideoOutputControl.Cursor = Cursors.Hand;
            }

            var uiSvc = ServiceManager.Instance.GetService<IUiService>();
            uiSvc.TopUiChanged += OnTopUiChanged;

            _extendVideoOutputControl.Initialize(titleBar, statusBar, infoDisplay, resultsVM);

            // TransformGroup applies its children in order, scale first and then translate, so the
            // offsets are not scaled. With scale 50 and X offset 10, a point at x=100 is drawn at
            // 50+10=60.
            var transformGroup = new TransformGroup();
            _scaleTransform = new ScaleTransform(1,1);
            _translaeTransform = new TranslateTransform(0, 0);
            transformGroup.Children.Add(_scaleTransform);
            transformGroup.Children.Add(_translaeTransform);
            _extendVideoOutputControl.RenderTransform = transformGroup;

            // Each of these parameters is optional. If one is absent, its part of the transform
            // keeps the identity value set just above.
            var scaleParam = settingManager.Parameters.TryGetItem("SVideoScale");
            if (scaleParam != null)
            {
                scaleParam.ValueChanged += OnScaleParameterChanged;
                OnScaleParameterChanged(null, EventArgs.Empty);
            }
            var xTranslateParam = settingManager.Parameters.TryGetItem("SVideoXTranslate");
            if (xTranslateParam != null)
            {
                xTranslateParam.ValueChanged += OnTranslateXParameterChanged;
                OnTranslateXParameterChanged(null, EventArgs.Empty);
            }
            var yTranslateParam = settingManager.Parameters.TryGetItem("SVideoYTranslate");
            if (yTranslateParam != null)
            {
                yTranslateParam.ValueChanged += OnTranslateYParameterChanged;
                OnTranslateYParameterChanged(null, EventArgs.Empty);
            }

            // SizeToContent makes the window follow the width and height that Start gives the
            // control. A border appears only in debug mode.
            _videoOutputWindow = new VideoOutWindow
            {
                WindowStyle = _isDebug ? WindowStyle.SingleBorderWindow : WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                Content = _extendVideoOutputControl,
                Topmost = true,
                SizeToContent = SizeToContent.WidthAndHeight,
                Background = Brushes.Black
            };

            // In debug mode the output goes to the top-left of the desktop at the layout size and
            // starts at once, with no screen polling.
            if (_isDebug)
            {
                _videoOutPutScreen = new Int32Rect(0, 0, Layout.OutputSize.Width, Layout.OutputSize.Height);
                Start();
            }
            else
            {
                CheckTimer.Interval = TimeSpan.FromSeconds(1);
                CheckTimer.Tick += OnTimerTick;
                CheckTimer.Start();
            }

            // A change in measure-result visibility reruns the top-UI logic so the results panel
            // follows IsMeasureResultVisible.
            var measureSvc = ServiceManager.Instance.GetService<IMeasureService>();
            if (measureSvc != null)
            {
                measureSvc.VisibilityChanged += MeasureServiceOnVisibilityChanged;
            }
        }

        private static void WaitForDisplaySettingChangeTimeOut()
        {
            Start();
        }

        private static void MeasureServiceOnVisibilityChanged(object sender, EventArgs eventArgs)
        {
            OnTopUiChanged(sender, eventArgs);
        }

        /// <summary>
        /// The file name is the current theme layout from AppSettings, with "LayoutA" as the
        /// default. A section that fails to build is logged and skipped. If the whole file fails to
        /// parse, the list returns with whatever was added before the exception. A missing file
        /// gives an empty list, so every lookup falls back to the built-in defaults.
        /// </summary>
        private static List<ExtendVideoOutputLayout> LoadLayouts()
        {
            var current = ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA");
            var filePath = Path.Combine(ServiceManager.RootPath, string.Format(@"..\etc\systemsetting\ExtendVideoOutputs\{0}.ini",current));
            List<ExtendVideoOutputLayout> layouts = new List<ExtendVideoOutputLayout>();
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    string loadedItems = string.Empty;
                    using (var stream = new FileStream(filePath, FileMode.Open))
                    {
                        var parser = new ParameterMetaLoader();
                        var defaultLayouts = parser.LoadDefaultValues(stream);
                        if (defaultLayouts != null)
                        {
                            foreach (var section in defaultLayouts)
                            {
                                if (section != null)
                                {
                                    try
                                    {
                                        layouts.Add(new ExtendVideoOutputLayout(section));
                                        // Collects the loaded names, each after a space, only for
                                        // the log line below.
                                        loadedItems = string.Format(@"{0} {1}", loadedItems, section.Name);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteLineError(@"Failed ExtendVideoOutputLayout {0}. Ex:{1}",
                                            section.Name, ex.Message);
                                    }
                                }

                            }
                        }
                    }

                    Logger.ForceWriteLine("Load ExtendVideoOutputLayouts:[{0}] from file:{1}", loadedItems, filePath);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed to parse ExtendVideoOutputLayout file {0}. Ex:{1}", filePath, ex.Message);
                }
            }
            else
            {
                Logger.WriteLineError("ExtendVideoOutputLayout file:{0} not found!", filePath);
            }
            return layouts;
        }

        /// <summary>
        /// Also handles VideoOutputAdapter changes. The layout name is the S-VideoResolution value
        /// unless the output size is "800x600", which forces "SVGA(800x600)". If the window is
        /// showing, it is stopped. Outside debug mode, the next timer tick finds the monitor again
        /// using the new OutputSize and relaunches.
        /// </summary>
        private static void OnVideoOutputSettingChanged(object sender, EventArgs e)
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            string videoOutputSize = settings.Parameters.GetItem<StringParameter>("S-VideoOutputSize").Value;
            string videoResolution = settings.Parameters.GetItem<StringParameter>("S-VideoResolution").Value;
            string layoutName = videoResolution;

            if (videoOutputSize == "800x600")
            {
                layoutName = "SVGA(800x600)";
                Logger.ForceWriteLine("S-VideoOutputSize is 800x600,use SVGA(800x600) Video Resolution!");
            }
            
            // With no match, for example "PAL(720x576)" when the file lacks that section, the
            // name-only constructor supplies built-in defaults and an error is logged.
            Layout = AvailableLayouts.TryGetItem(layoutName);
            if (Layout == null)
            {
                Layout = new ExtendVideoOutputLayout(layoutName);
                Logger.WriteLineError("Not supported  Video output display size:{0}.outputsize: {1} is used.",layoutName,Layout.OutputSize);
            }

            if (_windowLaunched)
            {
                Stop();

                if (_isDebug)
                {
                    _videoOutPutScreen = new Int32Rect(0, 0, Layout.OutputSize.Width, Layout.OutputSize.Height);
                    Start();
                }
            }
        }

        private static ScaleTransform _scaleTransform;

        private static void OnScaleParameterChanged(object sender, EventArgs e)
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (settings != null)
            {
                var parameter = settings.Parameters.TryGetItem("SVideoScale") as FloatParameter;

                if (parameter != null)
                {
                    // The setting is a percentage. 100 gives factor 1.0 and 150 gives 1.5, applied
                    // equally to both axes.
                    _scaleTransform.ScaleX = parameter.Value / 100f;
                    _scaleTransform.ScaleY = parameter.Value / 100f;
                }
            }
        }

        private static TranslateTransform _translaeTransform;

        private static void OnTranslateXParameterChanged(object sender, EventArgs e)
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (settings != null)
            {
                var parameter = settings.Parameters.TryGetItem("SVideoXTranslate") as FloatParameter;

                if (parameter != null)
                {
                    // Horizontal offset in device-independent units, applied after scaling.
                    _translaeTransform.X = parameter.Value;
                }
            }
        }

        private static void OnTranslateYParameterChanged(object sender, EventArgs e)
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (settings != null)
            {
                var parameter = settings.Parameters.TryGetItem("SVideoYTranslate") as FloatParameter;

                if (parameter != null)
                {
                    _translaeTransform.Y = parameter.Value;
                }
            }
        }

        /// <summary>
        /// Runs when the top UI changes. A worksheet on top, with ShowWorkSheetOnVideoOutput on,
        /// shows only the worksheet mirror bound to that view model. An OB graph on top, with
        /// ShowOBGraphOnVideoOutput on, shows only the graph snapshot. Any other view restores the
        /// image and info panels and hides both mirrors. A null top view changes nothing.
        /// </summary>
        private static void OnTopUiChanged(object sender, EventArgs e)
        {
            var uiSvc = ServiceManager.Instance.GetService<IUiService>();
            var uiVm = uiSvc.Top;
            if (uiVm != null)
            {
                var worksheetVm = uiVm.ViewModel as WorkSheetWindowVM;
                if (worksheetVm != null)
                {
                    var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    var worksheetParameter = settings.Parameters.TryGetItem("ShowWorkSheetOnVideoOutput") as BoolParameter;

                    if (worksheetParameter != null && worksheetParameter.Value)
                    {
                        _extendVideoOutputControl.ImageGrid.Visibility = Visibility.Hidden;
                        _extendVideoOutputControl.InfoDisplay.Visibility = Visibility.Hidden;
                        _extendVideoOutputControl.resultsControl.Visibility = Visibility.Hidden;
                        _extendVideoOutputControl.workSheetMirror.Visibility = Visibility.Visible;
                        _extendVideoOutputControl.obgraphSnapShot.Visibility = Visibility.Hidden;

                        _extendVideoOutputControl.workSheetMirror.DataContext = worksheetVm;
                    }
                    else
                    {
                        // With the setting off, only the binding is cleared; every panel keeps its
                        // current visibility.
                        _extendVideoOutputControl.workSheetMirror.DataContext = null;
                    }
                }
                else
                {
                    var obgraphVm = uiVm.ViewModel as ObGraphViewModel;
                    if (obgraphVm != null)
                    {
                        var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
                        var obgraphParameter = settings.Parameters.TryGetItem("ShowOBGraphOnVideoOutput") as BoolParameter;

                        if (obgraphParameter != null && obgraphParameter.Value)
                        {
                            _extendVideoOutputControl.ImageGrid.Visibility = Visibility.Hidden;
                            _extendVideoOutputControl.InfoDisplay.Visibility = Visibility.Hidden;
                            _extendVideoOutputControl.resultsControl.Visibility = Visibility.Hidden;
                            _extendVideoOutputControl.workSheetMirror.Visibility = Visibility.Hidden;
                            _extendVideoOutputControl.obgraphSnapShot.Visibility = Visibility.Visible;

                            _extendVideoOutputControl.obgraphSnapShot.DataContext = obgraphVm;
                        }
                        else
                        {
                            _extendVideoOutputControl.obgraphSnapShot.DataContext = null;
                        }
                    }
                    else
                    {
                        _extendVideoOutputControl.ImageGrid.Visibility = Visibility.Visible;
                        _extendVideoOutputControl.InfoDisplay.Visibility = Visibility.Visible;

                        var measureSvc = ServiceManager.Instance.GetService<IMeasureService>();
                        // The results panel is shown only when the measure service exists and
                        // reports its results as visible.
                        if (measureSvc!=null && measureSvc.IsMeasureResultVisible)
                        {
                            _extendVideoOutputControl.resultsControl.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _extendVideoOutputControl.resultsControl.Visibility = Visibility.Hidden;
                        }
                        
                        _extendVideoOutputControl.workSheetMirror.Visibility = Visibility.Hidden;
                        _extendVideoOutputControl.obgraphSnapShot.Visibility = Visibility.Hidden;

                        _extendVideoOutputControl.obgraphSnapShot.DataContext = null;
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least three screens. While fewer are present, every tick calls Stop, which does
        /// nothing if the window is already hidden. For example, going from 3 screens to 2 hides
        /// the window.
        /// </summary>
        private static void OnTimerTick(object sender, EventArgs e)
        {
            // Ticks are ignored while a delayed start is pending, so a second start is not armed.
            if (_delayStart.Pending)
            {
                return;
            }
            // Uses the WinForms screen list, read again on each tick.
            var screens = System.Windows.Forms.Screen.AllScreens;
            var oldMonitorCounts = _monitorCounts;
            _monitorCounts = screens.Length;

            if (screens.Length >= 3)
            {
                // For example, a change from 3 to 4 screens stops the window, and the code below
                // searches for a monitor again in the same tick.
                if (oldMonitorCounts != _monitorCounts)
                {
                    Stop();
                }

                if (!_windowLaunched)
                {
                    // Asks MonitorConfiguration for a monitor that matches the layout size. If
                    // none is found, the tick ends and the next tick tries again.
                    var monitor = MonitorConfiguration.IdentifyAndVerifyVideoOutputMonitor(Layout.OutputSize);
                    if (monitor == null)
                    {
                        return;
                    }

                    Int32Rect location = monitor.Bounds;
                    // Only the monitor's origin is kept; the size always comes from the layout.
                    location.Width = Layout.OutputSize.Width;
                    location.Height = Layout.OutputSize.Height;
                    _videoOutPutScreen = location;

                    // Start runs only after the delay, when WaitForDisplaySettingChangeTimeOut
                    // fires.
                    _delayStart.BeginInvoke();
                }
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Does nothing unless the window and control exist, the window is not showing, and a
        /// target screen is recorded. It copies the current Layout values onto the control, places
        /// the window at the screen origin, starts updates, and then shows the window.
        /// </summary>
        private static void Start()
        {
            if (_videoOutputWindow != null 
                && _extendVideoOutputControl != null 
                && !_windowLaunched 
                && _videoOutPutScreen != null)
            {
                _extendVideoOutputControl.Active = true;
                var probeMgr = ServiceManager.Instance.GetService<IProbeManager>();

                Int32Rect rect = _videoOutPutScreen.Value;
                _extendVideoOutputControl.Width = rect.Width;
                _extendVideoOutputControl.Height = rect.Height;

                _extendVideoOutputControl.SetValue(WorkSheetWindow.RowHeightProperty, Layout.WorkSheetRowHeight);
                // Both the row height and the OB info header height take WorkSheetRowHeight; the
                // title height is applied separately below.
                _extendVideoOutputControl.SetValue(WorkSheetWindow.ObInfoHeaderHeightProperty, Layout.WorkSheetRowHeight);

                _extendVideoOutputControl.obgraphSnapShot.SetValue(ObBarGraph.LeftColumnWidthProperty, Layout.ObGraphBarItemsColumn1Width);
                _extendVideoOutputControl.obgraphSnapShot.SetValue(ObBarGraph.RightColumnWidthProperty, Layout.ObGraphBarItemsColumn3Width);

                _extendVideoOutputControl.WorkSheetTitle.Height = Layout.WorkSheetTitleHeight;

                _extendVideoOutputControl.obgraphSnapShot.FontSize = Layout.ObGraphFontSize;
                _extendVideoOutputControl.workSheetControl.FontSize = Layout.WorkSheetFontSize;

                _videoOutputWindow.Left = rect.X;
                _videoOutputWindow.Top = rect.Y;

                // Updates start before Show, so the window has content when it first appears.
                _extendVideoOutputControl.StartUpdate();
                _videoOutputWindow.Show();
                // Gives focus back to the main window after the topmost output window is shown.
                Application.Current.MainWindow.Focus();
                _windowLaunched = true;
            }
        }

        /// <summary>
        /// Reverses Start. Clearing the recorded screen means Start cannot run again until a tick,
        /// or debug-mode settings handling, records a new one.
        /// </summary>
        private static void Stop()
        {
            if (_videoOutputWindow != null
                && _extendVideoOutputControl != null
                && _windowLaunched)
            {
                _extendVideoOutputControl.Active = false;
                _extendVideoOutputControl.StopUpdate();
                _videoOutputWindow.Hide();
                _windowLaunched = false;
                _videoOutPutScreen = null;
            }
        }
    }
}
