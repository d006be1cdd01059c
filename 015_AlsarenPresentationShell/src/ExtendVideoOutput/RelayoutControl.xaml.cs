/*
 * Shows a scan image together with title-bar, status-bar, measure-result and info-window data, and
 * lets callers capture the result as a bitmap or as a DICOM viewport. The control is sized either
 * to a fixed maximum or to the scan image plus a margin. After construction a caller hands the
 * view models to Initialize. In live mode (_asStatic false), StartUpdate binds the text dependency
 * properties to those view models and StopUpdate removes the bindings; in static mode,
 * UpdateDisplay, which also runs when Active becomes true, copies a one-time snapshot of the same
 * values. Full-screen, display-format and zoom events, subscribed by the first constructor and by
 * the second when it is given a size, recompute how many grid columns the image spans, and
 * CoerciveCaptureRegion can temporarily force the region that Capture uses.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.Controls.Extensions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.Common.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Presentation.Shell.MeasureModule.Results;
using Alsaren.Modules.RenderModule.View.Containers;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Modules.StatusInfoModule.View.ViewModels;
using Binding = System.Windows.Data.Binding;
using System.Globalization;
using Alsaren.Utilities;
using Alsaren.Render;
using Alsaren.Presentation.Shell.Startup;

namespace Alsaren.Presentation.Shell.ExtendVideoOutput
{
    public partial class RelayoutControl : UserControl, IScanImageContainer
    {
        /// <summary>
        /// Defaults are string.Empty for most texts, null for Depth, AlsarenLogo and PatientName
        /// (registered without metadata), and Collapsed for PatientInfoVisibility. A property read
        /// after StopUpdate clears its binding returns to these, unless another value source
        /// applies.
        /// </summary>
        public static readonly DependencyProperty ApplicationInfoProperty = DependencyProperty.Register("ApplicationInfo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty DateTimeInfoProperty = DependencyProperty.Register("DateTimeInfo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty HospitalInfoProperty = DependencyProperty.Register("HospitalInfo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// The default collection in this metadata is a single instance, shared by every
        /// RelayoutControl that has not assigned its own InfoParameters.
        /// </summary>
        public static readonly DependencyProperty InfoParametersProperty = DependencyProperty.Register("InfoParameters", typeof(ObservableCollection<ITitleVM>), typeof(RelayoutControl), new UIPropertyMetadata(new ObservableCollection<ITitleVM>()));
        public static readonly DependencyProperty MITIInfoProperty = DependencyProperty.Register("MITIInfo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty PatientIdProperty = DependencyProperty.Register("PatientId", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ProbeInfoProperty = DependencyProperty.Register("ProbeInfo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ProductInfoProperty = DependencyProperty.Register("ProductInfo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty AlsarenLogoProperty = DependencyProperty.Register("AlsarenLogo", typeof(ImageSource), typeof(RelayoutControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(string), typeof(RelayoutControl), new PropertyMetadata(null));
        public static readonly DependencyProperty OBInfoProperty = DependencyProperty.Register("OBInfo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ProductLogoProperty = DependencyProperty.Register("ProductLogo", typeof(string), typeof(RelayoutControl), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty PatientInfoVisibilityProperty = DependencyProperty.Register("PatientInfoVisibility", typeof(Visibility), typeof(RelayoutControl), new UIPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty PatientNameProperty = DependencyProperty.Register("PatientName", typeof(string), typeof(RelayoutControl));

        /// <summary>
        /// _infoDisplay and _resultsVM here, and _titleBar and _statusBar below, are set only by
        /// Initialize. StartUpdate and UpdateDisplay skip the info, title and status blocks while
        /// the matching field is null.
        /// </summary>
        private InfoWindowViewModel _infoDisplay;
        private ResultsControlVM _resultsVM;
        /// <summary>
        /// Created in InitializeRelayoutControl and used as the ScanImage element's data context;
        /// its MaxSize follows ImageGrid and its IsActive follows Active.
        /// </summary>
        private ScanImageViewModel _scanImageViewModel;

        private StatusbarVmBase _statusBar;
        private TitlebarViewModel _titleBar;
        /// <summary>
        /// Stays null until ResizeBitmap runs, which happens from the sized constructor or from
        /// UpdateTemplateSize; it is exposed through IScanImageContainer.RenderTargetImage.
        /// </summary>
        private RenderTargetBitmap _renderTargetBitmap;
        /// <summary>
        /// False selects live bindings through StartUpdate, true selects one-off copies through
        /// UpdateDisplay; each of those two methods does nothing in the other mode.
        /// </summary>
        private readonly bool _asStatic;

        /// <summary>
        /// Kept so that SetImageGridColumnSpan, GetRelayoutViewPortScale and the constructors can
        /// reach the scan image.
        /// </summary>
        private readonly IProbeManager _probeManager;

        /// <summary>
        /// Turns a gestational age, given as a boxed int in days, into 'GA: value unit' text in the
        /// unit chosen in MeasureSettingVM. Any other input, or a conversion that fails, yields an
        /// empty string.
        /// </summary>
        internal class ObInfoToDisplayConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // 'as int?' unboxes a boxed int and gives null for any other type, including null.
                var obhc = value as int?;
                if (obhc != null)
                {
                    float convertValue;
                    if (UnitExtension.TryConvertUnit(obhc.Value, Unit.day, MeasureSettingVM.Instance.GAUnit, out convertValue))
                    {
                        // The converted value is rounded to two decimals before formatting. The
                        // first element of FormatedValue is used as the number text, and the
                        // second is translated and used as the unit label.
                        var formatedValue = MeasureSettingVM.Instance.GAUnit.FormatedValue((float)Math.Round(convertValue, 2), true);
                        return string.Format("{0}: {1} {2}", TranslateHelper.Translate("GA"), formatedValue[0], TranslateHelper.Translate(formatedValue[1]));
                    }
                }

                return string.Empty;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Prefixes a non-empty depth string with the translated 'Depth' label, so '12.0' becomes
        /// '&lt;Depth&gt; 12.0'. Null or empty input gives an empty string, so the label never
        /// appears on its own.
        /// </summary>
        private class DepthToDisplayConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var depth = value as string;
                if (string.IsNullOrEmpty(depth))
                {
                    return string.Empty;
                }
                return string.Format("{0} {1}", TranslateHelper.Translate("Depth"), depth);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Describes the tissue image for DICOM export as a scale plus the pixel rectangle of
        /// ImageGrid relative to mainScreenSnapShot.
        /// </summary>
        private class DicomTissueViewPort : IRelayoutImageViewPort
        {
            private readonly string _viewPort;

            public DicomTissueViewPort(double pixelPerCM, int x, int y, int width, int height)
            {
                // Formatted with the invariant culture so the scale always uses '.' and cannot
                // clash with the comma separators. For 0.0123456, 10, 20, 640, 480 the text is
                // '0.012,10,20,640,480'.
                this._viewPort = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F3},{1},{2},{3},{4}", pixelPerCM, x, y, width, height);
                // The same scale is used for both axes, with centimetres as the unit on each.
                RegionAttribute = new VisualAreaRegion(pixelPerCM, pixelPerCM, Unit.cm, Unit.cm, null);
                // The third and fourth arguments are x+width and y+height, so x=10, y=20,
                // width=640, height=480 give 10, 20, 650, 500.
                Region = new IntRect(x, y, x + width, y + height);
            }

            public VisualAreaRegion RegionAttribute { get; private set; }

            public IntRect Region { get; private set; }

            public string ToFormatedString()
            {
                return this._viewPort;
            }
        }

        public Visibility PatientInfoVisibility
        {
            get { return (Visibility)GetValue(PatientInfoVisibilityProperty); }
            set { SetValue(PatientInfoVisibilityProperty, value); }
        }

        /// <summary>
        /// Visible only through the interface.
        /// </summary>
        RenderTargetBitmap IScanImageContainer.RenderTargetImage
        {
            get { return this._renderTargetBitmap; }
        }

        public string PatientName
        {
            get { return (string)GetValue(PatientNameProperty); }
            set { SetValue(PatientNameProperty, value); }
        }

        public string ProductLogo
        {
            get { return (string)GetValue(ProductLogoProperty); }
            set { SetValue(ProductLogoProperty, value); }
        }

        public string OBInfo
        {
            get { return (string)GetValue(OBInfoProperty); }
            set { SetValue(OBInfoProperty, value); }
        }

        public string Depth
        {
            get { return (string)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }

        public string ApplicationInfo
        {
            get { return (string)GetValue(ApplicationInfoProperty); }
            set { SetValue(ApplicationInfoProperty, value); }
        }

        public string DateTimeInfo
        {
            get { return (string)GetValue(DateTimeInfoProperty); }
            set { SetValue(DateTimeInfoProperty, value); }
        }

        public string HospitalInfo
        {
            get { return (string)GetValue(HospitalInfoProperty); }
            set { SetValue(HospitalInfoProperty, value); }
        }

        public ObservableCollection<ITitleVM> InfoParameters
        {
            get { return (ObservableCollection<ITitleVM>)GetValue(InfoParametersProperty); }
            set { SetValue(InfoParametersProperty, value); }
        }
        public string MITIInfo
        {
            get { return (string)GetValue(MITIInfoProperty); }
            set { SetValue(MITIInfoProperty, value); }
        }

        public string PatientId
        {
            get { return (string)GetValue(PatientIdProperty); }
            set { SetValue(PatientIdProperty, value); }
        }

        public string ProbeInfo
        {
            get { return (string)GetValue(ProbeInfoProperty); }
            set { SetValue(ProbeInfoProperty, value); }
        }

        public string ProductInfo
        {
            get { return (string)GetValue(ProductInfoProperty); }
            set { SetValue(ProductInfoProperty, value); }
        }

        public ImageSource AlsarenLogo
        {
            get { return (ImageSource)GetValue(AlsarenLogoProperty); }
            set { SetValue(AlsarenLogoProperty, value); }
        }

        /// <summary>
        /// Returns the whole control, not only ImageGrid, as the image holder.
        /// </summary>
        public FrameworkElement ImageHolder
        {
            get { return this; }
        }

        /// <summary>
        /// True only when the second constructor gets an empty maxSize; then UpdateTemplateSize may
        /// resize the control, and otherwise it throws. The first constructor leaves it false.
        /// </summary>
        public bool SizeFreeTemplate { get; private set; }
        /// <summary>
        /// Read by StartUpdate and UpdateDisplay to decide whether patient name and ID are shown.
        /// The first constructor sets it to true, and the second leaves it false.
        /// </summary>
        public bool AllowsShowPatientPrivacy { get; set; }

        public bool Active
        {
            get
            {
                return this._scanImageViewModel.IsActive;
            }
            set
            {
                // UpdateDisplay changes anything only in static mode, so activating a live control
                // just sets IsActive.
                if (value)
                {
                    this.UpdateDisplay();
                }
                else
                {
                    // Detaching the results view model leaves the results list without data until
                    // UpdateDisplay or StartUpdate attaches it again.
                    this.resultsControl.DataContext = null;
                }
                this._scanImageViewModel.IsActive = value;
            }
        }

        /// <summary>
        /// Live-mode constructor: there is no fixed size, the scan view model's MaxSize tracks
        /// ImageGrid, and the column span follows full screen, display format and zoom.
        /// </summary>
        public RelayoutControl(IProbeManager probeManager)
        {
            this._asStatic = false;
            this._probeManager = probeManager;
            // Runs InitializeComponent, so named elements such as ImageGrid exist only after this
            // call.
            InitializeRelayoutControl(probeManager);

            Foreground = Brushes.White;
            FontSize = 14d;

            AllowsShowPatientPrivacy = true;

            var schema = probeManager.ScanImage.LayoutSchema;
            schema.FullScreenFunction.FullScreenChanged += LayoutSchemaOnFullScreenChanged;
            probeManager.ScanImage.DisplayFormatChanged += OnScanImageDisplayFormatChanged;
            // The zoom function is looked up on the visual that is active at construction.
            // SetImageGridColumnSpan itself queries the then-active visual on every call.
            var zoomFunction = probeManager.ScanImage.ActiveVisual.SupportedFunctions.TryGetItem("ZoomFunction") as IZoomFunction;
            if (zoomFunction != null)
            {
                zoomFunction.StateChanged += OnZoomFunctionStateChanged;
            }
            // Calling the handlers once with null arguments applies the initial column span and
            // MaxSize before any event fires; neither handler reads its arguments.
            LayoutSchemaOnFullScreenChanged(null, null);
            ImageGrid.SizeChanged += ImageGridOnSizeChanged;
            ImageGridOnSizeChanged(null, null);
        }


        /// <summary>
        /// Sized constructor. A non-empty maxSize fixes Width and Height and subscribes to the
        /// column-span events. An empty maxSize makes a size-free template, whose size follows the
        /// scan image when the control is not static. maxPatientIdWidth and maxPatientNameWidth cap
        /// the patient text elements.
        /// </summary>
        public RelayoutControl(IProbeManager probeManager, Int32Size maxSize, int maxPatientIdWidth, int maxPatientNameWidth, bool asStatic = true)
        {
            this._asStatic = asStatic;
            this._probeManager = probeManager;
            InitializeRelayoutControl(probeManager);

            PatientIdText.MaxWidth = maxPatientIdWidth;
            PatientNameText.MaxWidth = maxPatientNameWidth;

            SizeFreeTemplate = true;
            // Example: a maxSize of 1024x768 fixes the control at 1024x768, builds a 1024x768
            // bitmap and turns SizeFreeTemplate back off.
            if (maxSize != Int32Size.Empty)
            {
                Width = maxSize.Width;
                Height = maxSize.Height;
                ResizeBitmap();
                SizeFreeTemplate = false;
                var schema = probeManager.ScanImage.LayoutSchema;
                schema.FullScreenFunction.FullScreenChanged += LayoutSchemaOnFullScreenChanged;
                probeManager.ScanImage.DisplayFormatChanged += OnScanImageDisplayFormatChanged;
                var zoomFunction = probeManager.ScanImage.ActiveVisual.SupportedFunctions.TryGetItem("ZoomFunction") as IZoomFunction;
                if (zoomFunction != null)
                {
                    zoomFunction.StateChanged += OnZoomFunctionStateChanged;
                }
                LayoutSchemaOnFullScreenChanged(null, null);
            }

            // For fixed-size templates, OnLoaded later copies ImageGrid's actual size into
            // MaxSize.
            Loaded += OnLoaded;
            // Only a live, size-free template follows the scan image size, and the immediate call
            // sizes it and builds its bitmap at once. A static size-free template waits for a
            // caller to invoke UpdateTemplateSize.
            if (!asStatic && SizeFreeTemplate)
            {
                probeManager.ScanImage.SizeChanged += ScanImageOnSizeChanged;
                ScanImageOnSizeChanged(probeManager.ScanImage, null);
            }
        }

        private void InitializeRelayoutControl(IProbeManager probeManager)
        {
            //设置图片标注是否缩放
            Resources["ScaleAnnotation"] = ResourceManager.GetValue<bool>("VideoOutput", "ScaleAnnotation", true);
            //设置图片标注中字形的粗细
            Resources["AnnotationFontWeight"] = FontWeight.FromOpenTypeWeight(ResourceManager.GetValue<int>("VideoOutput", "AnnotationFontWeight", FontWeights.Bold.ToOpenTypeWeight()));
            // Both resources are stored before InitializeComponent, so they are already present
            // when the XAML is loaded and its resource lookups run.
            InitializeComponent();
            this._scanImageViewModel = new ScanImageViewModel(false);
            // The scan view model is wired to the same probe manager before it becomes the
            // ScanImage element's data context.
            this._scanImageViewModel.Initialize(probeManager, null);
            this.ScanImage.DataContext = this._scanImageViewModel;
        }

        private void ImageGridOnSizeChanged(object sender, EventArgs e)
        {
            // Keeps the scan view model's maximum in step with the grid's rendered size. The
            // handler ignores its arguments, which lets the constructor call it with nulls.
            this._scanImageViewModel.MaxSize = ImageGrid.RenderSize;
        }

        private void ScanImageOnSizeChanged(object sender, EventArgs eventArgs)
        {
            // The sender must be an IScanImage; for the first call the constructor passes
            // probeManager.ScanImage.
            var scanImage = (IScanImage)sender;
            UpdateTemplateSize(scanImage.Size);
        }

        private void LayoutSchemaOnFullScreenChanged(object sender, EventArgs e)
        {
            SetImageGridColumnSpan();
        }

        private void OnZoomFunctionStateChanged(object sender, EventArgs e)
        {
            SetImageGridColumnSpan();
        }

        private void OnScanImageDisplayFormatChanged(object sender, EventArgs e)
        {
            SetImageGridColumnSpan();
        }

        private void SetImageGridColumnSpan()
        {
            var schema = this._probeManager.ScanImage.LayoutSchema;
            var zoomFunction = this._probeManager.ScanImage.ActiveVisual.SupportedFunctions.TryGetItem("ZoomFunction") as IZoomFunction;
            // The image takes both grid columns when full screen is on, the display format is
            // Single, or a zoom is running, and one column otherwise. The check reads the current
            // state each time, so all three events can share it.
            if (schema.FullScreenFunction.FullScreen || this._scanImageViewModel.DisplayFormat == MultiDisplayFormatEnum.Single || (zoomFunction != null && zoomFunction.Running))
            {
                Grid.SetColumnSpan(ImageGrid, 2);
            }
            else
            {
                Grid.SetColumnSpan(ImageGrid, 1);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Scrolls the results list to its end each time the control loads.
            this.resultsControl.ScrollToEnd();
            if (!SizeFreeTemplate)
            {
                // RelayoutControl是自定义大小，但ScanImage没有自定义大小，无法触发ScanImageOnSizeChanged。
                this._scanImageViewModel.MaxSize = new Size(ImageGrid.ActualWidth, ImageGrid.ActualHeight);
            }
        }

        public void Initialize(TitlebarViewModel titleBar, StatusbarVmBase statusBar, InfoWindowViewModel infoDisplay, ResultsControlVM resultsVM)
        {
            // Must run before StartUpdate or UpdateDisplay, which read only these fields; any
            // argument may be null. ProductLogo is copied once, not bound.
            this._titleBar = titleBar;
            this._statusBar = statusBar;
            this._infoDisplay = infoDisplay;
            this._resultsVM = resultsVM;
            if (titleBar != null)
            {
                ProductLogo = titleBar.ProductLogo;
            }
        }

        /// <summary>
        /// set template width and height
        /// </summary>
        /// <param name="scanImageSize"></param>
        public void UpdateTemplateSize(IntSize scanImageSize)
        {
            // A fixed margin of 142 pixels of width and 64 of height is added around the scan
            // image, so an 800x600 scan gives a 942x664 control and bitmap.
            if (SizeFreeTemplate)
            {
                Width = scanImageSize.Width + 142;
                Height = scanImageSize.Height + 64;
                ResizeBitmap();
            }
            else
            {
                // SizeFreeTemplate is false for fixed-size controls and for controls from the
                // first constructor, so those end here.
                throw new NotSupportedException("Can't update template size as maxSize is not empty.");
            }
        }

        private void ResizeBitmap()
        {
            // The bitmap is rebuilt at 96 DPI with pixel counts rounded up, so a Width of 942.4
            // gives 943 pixels. The previous bitmap is replaced, not resized.
            _renderTargetBitmap = new RenderTargetBitmap((int)Math.Ceiling(Width), (int)Math.Ceiling(Height), 96, 96, PixelFormats.Pbgra32);
            Logger.ForceWriteLine("ScreenshotTemplate.ResizeBitmap({0},{1})", Width, Height);
        }

        public void StartUpdate()
        {
            // Live mode only: each info property is bound to the view models given to Initialize,
            // so later changes there flow in without further calls. StopUpdate removes exactly
            // these bindings.
            if (!_asStatic)
            {
                if (_titleBar != null)
                {
                    SetBinding(HospitalInfoProperty, new Binding("HospitalName") { Source = _titleBar });
                    SetBinding(DepthProperty, new Binding("Depth") { Source = _titleBar, Converter = new DepthToDisplayConverter() });
                    SetBinding(ProbeInfoProperty, new Binding("Probe") { Source = _titleBar, Converter = LocalizationConverterExtension.Converter });
                    // MI, TI description and TI render as '{0} / {1} {2}'; for example MI 0.8,
                    // 'TIS' and TI 0.3 give '0.8 / TIS 0.3'.
                    MultiBinding mi = new MultiBinding { StringFormat = "{0} / {1} {2}" };
                    mi.Bindings.Add(new Binding("MI") { Source = _titleBar });
                    mi.Bindings.Add(new Binding("TIDescription") { Source = _titleBar });
                    mi.Bindings.Add(new Binding("TI") { Source = _titleBar });
                    SetBinding(MITIInfoProperty, mi);
                    // Category and application are each localized and then joined with a space.
                    MultiBinding app = new MultiBinding { StringFormat = "{0} {1}" };
                    app.Bindings.Add(new Binding("ApplicationCategory") { Source = _titleBar, Converter = LocalizationConverterExtension.Converter });
                    app.Bindings.Add(new Binding("Application") { Source = _titleBar, Converter = LocalizationConverterExtension.Converter });
                    SetBinding(ApplicationInfoProperty, app);
                }

                if (_statusBar != null)
                {
                    SetBinding(DateTimeInfoProperty, new Binding("CurrentDate") { Source = _statusBar });
                    // When privacy display is allowed, the patient fields stay bound. The
                    // visibility binding inverts CurrentPatient.IsDefault and falls back to
                    // Collapsed when the path cannot be resolved, such as when there is no current
                    // patient.
                    if (AllowsShowPatientPrivacy)
                    {
                        SetBinding(PatientInfoVisibilityProperty, new Binding("CurrentPatient.IsDefault")
                        {
                            Source = _statusBar,
                            Converter = BoolToVisibilityConverterExtension.Converter,
                            ConverterParameter = BoolToVisibilityEnums.InverseAndCollapsed,
                            FallbackValue = Visibility.Collapsed
                        });
                        MultiBinding pname = new MultiBinding { StringFormat = "{0}: {1}" };
                        // The label is a OneTime binding to a string translated now, so a later
                        // language change does not alter it; only the patient value stays live.
                        pname.Bindings.Add(new Binding { Source = TranslateHelper.Translate("Name"), Mode = BindingMode.OneTime });
                        pname.Bindings.Add(new Binding("CurrentPatient.FullName") { Source = _statusBar });
                        SetBinding(PatientNameProperty, pname);
                        MultiBinding pid = new MultiBinding { StringFormat = "{0}: {1}" };
                        pid.Bindings.Add(new Binding { Source = TranslateHelper.Translate("ID"), Mode = BindingMode.OneTime });
                        pid.Bindings.Add(new Binding("CurrentPatient.PatientId") { Source = _statusBar });
                        SetBinding(PatientIdProperty, pid);
                    }
                    else
                    {
                        // Setting local values here replaces any earlier one-way bindings on these
                        // properties, so the patient data stays hidden.
                        PatientName = null;
                        PatientId = null;
                        PatientInfoVisibility = Visibility.Collapsed;
                    }
                    
                    // Bound whether or not patient details are shown. An unresolvable path gives
                    // an empty string through FallbackValue, and the converter returns empty text
                    // for values that are not ints.
                    SetBinding(OBInfoProperty, new Binding("CurrentExam.OBInfo.GestationalAge") { Source = _statusBar, Converter = new ObInfoToDisplayConverter(), FallbackValue = string.Empty });
                }

                // The results view model is attached directly, not bound, so StopUpdate or
                // Active=false must set it back to null.
                resultsControl.DataContext = _resultsVM;

                if (_infoDisplay != null)
                {
                    // The info window's Groups collection is assigned by reference, so changes to
                    // it appear here too.
                    InfoParameters = _infoDisplay.Groups;
                }
            }
        }

        public void StopUpdate()
        {
            // Unlike StartUpdate, this method does not check the mode, so in static mode it still
            // detaches the results and info groups. Each property that was bound returns to its
            // default value.
            BindingOperations.ClearBinding(this, HospitalInfoProperty);
            BindingOperations.ClearBinding(this, DepthProperty);
            BindingOperations.ClearBinding(this, ProbeInfoProperty);
            BindingOperations.ClearBinding(this, MITIInfoProperty);
            BindingOperations.ClearBinding(this, ApplicationInfoProperty);
            BindingOperations.ClearBinding(this, DateTimeInfoProperty);
            BindingOperations.ClearBinding(this, PatientInfoVisibilityProperty);
            BindingOperations.ClearBinding(this, PatientNameProperty);
            BindingOperations.ClearBinding(this, PatientIdProperty);
            BindingOperations.ClearBinding(this, OBInfoProperty);
            resultsControl.DataContext = null;
            InfoParameters = null;
        }

        public void UpdateDisplay()
        {
            // Static mode only: copies the same texts that StartUpdate would bind, once, and the
            // control keeps showing them until the next call.
            if (_asStatic)
            {
                if (_titleBar != null)
                {
                    HospitalInfo = _titleBar.HospitalName;
                    if (string.IsNullOrEmpty(_titleBar.Depth))
                    {
                        Depth = string.Empty;
                    }
                    else
                    {
                        // Produces the same output as DepthToDisplayConverter, built inline.
                        Depth = string.Format("{0} {1}", TranslateHelper.Translate("Depth"), _titleBar.Depth);
                    }
                    // Uses the same '{0} / {1} {2}' layout as the live MI/TI binding.
                    MITIInfo = string.Format("{0} / {1} {2}", _titleBar.MI, _titleBar.TIDescription, _titleBar.TI);
                    ProbeInfo = TranslateHelper.Translate(_titleBar.Probe);
                    ApplicationInfo = string.Format("{0} {1}", TranslateHelper.Translate(_titleBar.ApplicationCategory), TranslateHelper.Translate(_titleBar.Application));
                }

                if (_statusBar != null)
                {
                    DateTimeInfo = _statusBar.CurrentDate;
                    // A missing or default patient hides the patient fields whatever
                    // AllowsShowPatientPrivacy says, and OBInfo keeps whatever it held before.
                    if (_statusBar.CurrentPatient == null || _statusBar.CurrentPatient.IsDefault)
                    {
                        PatientName = null;
                        PatientId = null;
                        PatientInfoVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (AllowsShowPatientPrivacy)
                        {
                            PatientName = string.Format("{0}: {1}", TranslateHelper.Translate("Name"), _statusBar.CurrentPatient.FullName);
                            PatientId = string.Format("{0}: {1}", TranslateHelper.Translate("ID"), _statusBar.CurrentPatient.PatientId);
                            PatientInfoVisibility = Visibility.Visible;                            
                        }
                        else
                        {
                            PatientName = null;
                            PatientId = null;
                            PatientInfoVisibility = Visibility.Collapsed;
                        }
                        // Without a current exam OBInfo is blanked. With one, the converter is
                        // called directly with a null type, parameter and culture, none of which
                        // it reads.
                        if (_statusBar.CurrentExam != null)
                        {
                            // ability to refresh  gestational age in output relayout control 
                            OBInfo = (string)new ObInfoToDisplayConverter().Convert(_statusBar.CurrentExam.OBInfo.GestationalAge, null, null, null);
                        }
                        else
                        {
                            OBInfo = string.Empty;
                        }
                    }
                }

                // In static mode this is attached on every call, including the call made when
                // Active is set to true.
                resultsControl.DataContext = _resultsVM;

                if (_infoDisplay != null)
                {
                    InfoParameters = _infoDisplay.Groups;
                }
            }
        }

        // The rest of what IScanImageContainer names: the template captures itself as WPF draws it (the
        // region asked for, or forced, selects nothing more), and shows or hides its measure results.
        private D3D9CaptureRegion? _coercedCaptureRegion;

        public bool AllowShowHospitalInfo { get; set; }

        public bool IsEconomizePrintingInk { get; set; }

        public bool ShowMeasureInfo
        {
            // Drives the results list visibility directly; false collapses the list, so it takes
            // no layout space.
            get { return this.resultsControl.Visibility == Visibility.Visible; }
            set { this.resultsControl.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void HideMeasureAdorner()
        {
            ShowMeasureInfo = false;
        }

        /// <summary>
        /// How much the image grid scales the scan image; 0 while either has no size.
        /// </summary>
        public RelayoutViewPortScale GetRelayoutViewPortScale()
        {
            // Example: a grid 942 pixels wide over an 800-pixel-wide scan gives a ScaleX of
            // 1.1775. Heights are scaled separately, so the two ratios can differ.
            var size = this._probeManager.ScanImage.Size;
            return new RelayoutViewPortScale
            {
                ScaleX = size.Width > 0 ? ImageGrid.ActualWidth / size.Width : 0,
                ScaleY = size.Height > 0 ? ImageGrid.ActualHeight / size.Height : 0
            };
        }

        public IDisposable CoerciveCaptureRegion(D3D9CaptureRegion region)
        {
            // While the returned object is not yet disposed, Capture uses this region instead of
            // its argument. Disposing restores the region that was in force before, so nested
            // overrides must be disposed innermost first.
            return new CaptureRegionOverride(this, region);
        }

        public NativeBitmap Capture(D3D9CaptureRegion captureRegion)
        {
            // A forced region takes priority over the caller's; without one, the argument is used
            // as it is.
            return new MainMonitorSnapshot(this).Capture(_coercedCaptureRegion ?? captureRegion);
        }

        public IDisposable StartCaptureSession()
        {
            // Each capture method builds a new MainMonitorSnapshot around this control, so no
            // capture state is kept here between calls.
            return new MainMonitorSnapshot(this).StartCaptureSession();
        }

        public NativeBitmap TakeSnapshotSlow()
        {
            return new MainMonitorSnapshot(this).TakeSnapshotSlow();
        }

        public IBitmapSource TakeSnapshot()
        {
            return new MainMonitorSnapshot(this).TakeSnapshot();
        }

        public System.Collections.Generic.List<IRelayoutImageViewPort> GetVisualsViewPort()
        {
            // Returns zero or one viewport; the list is empty when GetViewPort yields null.
            var viewPorts = new System.Collections.Generic.List<IRelayoutImageViewPort>();
            var viewPort = ((IScanImageContainer)this).GetViewPort();
            if (viewPort != null)
            {
                viewPorts.Add(viewPort);
            }
            return viewPorts;
        }

        /// <summary>
        /// Saves the control's forced region on creation and puts it back on Dispose. Disposing
        /// twice restores the same saved value again.
        /// </summary>
        private sealed class CaptureRegionOverride : IDisposable
        {
            private readonly RelayoutControl _owner;
            private readonly D3D9CaptureRegion? _previous;

            public CaptureRegionOverride(RelayoutControl owner, D3D9CaptureRegion region)
            {
                _owner = owner;
                _previous = owner._coercedCaptureRegion;
                owner._coercedCaptureRegion = region;
            }

            public void Dispose()
            {
                _owner._coercedCaptureRegion = _previous;
            }
        }

        IRelayoutImageViewPort IScanImageContainer.GetViewPort()
        {
            // A viewport is built only from the first visible visual's first visible tissue area
            // that has a coordinate system. Otherwise, or on any exception, the method returns
            // null.
            using (new AuditTrial("Generate Dicom ViewPort Tag"))
            {
                IRelayoutImageViewPort dicomTag = null;
                var visualVm = _scanImageViewModel.Visuals.FirstOrDefault(x => x.IsVisible);
                if (visualVm != null)
                {
                    var areaViewModel =
                        visualVm.VisualAreas.FirstOrDefault(
                            x => x.IsVisible && x is TissueAreaViewModel) as TissueAreaViewModel;
                    if (areaViewModel != null && ScanImage != null && areaViewModel.Coordinate != null)
                    {
                        try
                        {
                            // The length of the unit x-vector after ConvertMatrix becomes the
                            // viewport's scale value, so a matrix that scales x by 0.02 gives
                            // 0.02.
                            var vector = areaViewModel.Coordinate.ConvertMatrix.Transform(new Vector(1, 0));
                            var cmPerPixel = Math.Abs(vector.Length);
                            // TransformToAncestor throws when mainScreenSnapShot is not an
                            // ancestor of ImageGrid. The catch below logs that case and leaves the
                            // result null.
                            var positionTransform = ImageGrid.TransformToAncestor(this.mainScreenSnapShot);
                            var pos = positionTransform.Transform(new Point(0, 0));
                            // Position and size are cut to whole pixels by truncation, so 10.9
                            // becomes 10.
                            dicomTag = new DicomTissueViewPort(cmPerPixel,
                                (int)pos.X, (int)pos.Y,
                                (int)ImageGrid.ActualWidth, (int)ImageGrid.ActualHeight);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Failed generate DicomViewPortTag.ex:{0}", ex);
                        }
                    }
                }

                return dicomTag;
            }
        }
    }
}
