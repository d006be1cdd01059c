/*
 * Mirrors measurement-related system settings into change-notifying properties that the
 * measurement view binds to. A single lazily created instance takes an optional stroke brush from
 * application resources when it is built. Initialize then looks up named parameters from the
 * system setting manager, subscribes to their ValueChanged events and calls every handler once, so
 * each property holds a value even when a parameter is absent. Each handler converts its
 * parameter's value, falling back to a default, and assigns a private setter that raises
 * PropertyChanged only when the value differs. Each call to Initialize adds another subscription
 * per parameter and to the measure service's state changes.
 */
using System;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.SystemServices;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.MeasureModule.View.Adorners;
using System.Linq;
using System.Windows;
using Alsaren.Devices;
using Alsaren.Modules.IO;
using Alsaren.Presentation.ViewModels;
using DrawingContext = System.Windows.Media.DrawingContext;
using Alsaren.Models.Base;
using ParameterBase = Alsaren.Models.Base.Parameters.ParameterBase;
using Point = System.Windows.Point;

namespace Alsaren.Modules.MeasureModule.View
{
    public class MeasureSettingVM : ViewModel
    {
        #region Constructor

        /// <summary>
        /// Resource key read once in the constructor; when it names a Brush, that brush replaces
        /// the yellow default in _normalStroke.
        /// </summary>
        private const string AdornerStrokeKey = "Measure.Adorner.Stroke";

        /// <summary>
        /// Created on first read of Instance; because the constructor is private, this field holds
        /// the only instance.
        /// </summary>
        private static MeasureSettingVM _instance;

        /// <summary>
        ///     Gets the singleton instance of MeasureSettingVM class.
        /// </summary>
        public static MeasureSettingVM Instance
        {
            get
            {
                return _instance ?? (_instance = new MeasureSettingVM());
            }
        }

        /// <summary>
        /// The as cast yields null for a resource of another type, so the yellow default of
        /// _normalStroke stays in that case.
        /// </summary>
        private MeasureSettingVM()
        {
            if (Application.Current.Resources.Contains(AdornerStrokeKey))
            {
                var stroke = Application.Current.Resources[AdornerStrokeKey] as Brush;
                if (stroke != null)
                {
                    _normalStroke = stroke;
                }
            }
        }

        #endregion

        /// <summary>
        /// Kept as the base parameter type because the cursor size handler only uses GetAsString,
        /// Index, Default and Meta, not a typed Value.
        /// </summary>
        private ParameterBase _measureCursorSize;
        private StringParameter _annotationFontSizeParam;
        private StringParameter _microspurThresholdParameter;
        private StringParameter _gaFormatParameter;
        private BoolParameter _showGAByLMPParameter;
        private BoolParameter _showItemDetailedInfoParameter;
        private BoolParameter _showPercentileParameter;

        /// <summary>
        /// The backing fields below are written only through the private property setters, which
        /// the parameter handlers call.
        /// </summary>
        private double _microspurThreshold;
        private bool _isShowProtocolInWorkSheet;
        private Unit _gaUnit;
        private bool _showGabyLmp;
        private bool _showItemDetailedInfo;
        private bool _showPercentile;
        private double _strokeThickness;
        private FloatParameter _strokeThicknessParameter;
        private StringParameter _strokeParameter;

        private string _adornerDashLineType;
        private StringParameter _adornerDashLineParameter;

        /// <summary>
        /// Starts transparent until Initialize runs the stroke handler, so nothing is drawn with
        /// this brush before then.
        /// </summary>
        private Brush _stroke = Brushes.Transparent;
        private bool _isShowDepthGuideLine = false;
        private Calliper _calliper = Callipers.XCross;
        private BoolParameter _showDepthGuideLine;

        private int _calliperSize = 10;
        private double _fontSize = 18;
        private BoolParameter _showCursorLine;
        private BoolParameter _showProtocolInWorksheetParam;
        /// <summary>
        /// Fallback brush used when cursor lines are shown but the stroke parameter is missing,
        /// empty or not a valid colour.
        /// </summary>
        private Brush _normalStroke = Brushes.Yellow;
        private bool _isShowMeasureUi;
        private FloatParameter _relayoutResultWindowMaxHeightParameter;
        /// <summary>
        /// Same 0.75 that the handler uses when the parameter is missing, so the value before and
        /// after Initialize agree in that case.
        /// </summary>
        private double _relayoutResultWindowMaxHeight = 0.75;

        #region Properties

        public Brush Stroke
        {
            // Every property below follows the same pattern: a public getter and a private setter
            // that notifies only on change, so only this class's handlers can alter the values.
            get
            {
                return _stroke;
            }
            private set
            {
                // Brush has no equality operator of its own, so this compares references and any
                // different brush object counts as a change, even one with the same colour.
                if (_stroke != value)
                {
                    _stroke = value;
                    RaisePropertyChanged(() => Stroke);
                }
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public double StrokeThickness
        {
            get
            {
                return _strokeThickness;
            }
            private set
            {
                // AlmostEquals keeps tiny floating point differences from raising a notification;
                // FontSize and MicrospurThreshold use exact comparison instead.
                if (!NumericTools.AlmostEquals(_strokeThickness, value))
                {
                    _strokeThickness = value;
                    RaisePropertyChanged(() => StrokeThickness);
                }
            }
        }

        public bool ShowDepthGuideLine
        {
            get
            {
                return _isShowDepthGuideLine;
            }
            private set
            {
                if (_isShowDepthGuideLine != value)
                {
                    _isShowDepthGuideLine = value;
                    RaisePropertyChanged(() => ShowDepthGuideLine);
                }
            }
        }

        public Calliper Calliper
        {
            get
            {
                // Initialize assigns XCross, the same value as the field default, so by default no
                // notification is raised for it.
                return _calliper;
            }
            private set
            {
                if (_calliper != value)
                {
                    _calliper = value;
                    RaisePropertyChanged(() => Calliper);
                }
            }
        }

        public int CalliperSize
        {
            get
            {
                // Starts at 10, which is also the size the cursor size handler falls back to.
                return _calliperSize;
            }
            private set
            {
                if (_calliperSize != value)
                {
                    _calliperSize = value;
                    RaisePropertyChanged(() => CalliperSize);
                }
            }
        }

        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            private set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    RaisePropertyChanged(() => FontSize);
                }
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public double MicrospurThreshold
        {
            // Holds negative infinity when the parameter is missing, empty or not a number.
            get
            {
                return _microspurThreshold;
            }
            private set
            {
                if (_microspurThreshold != value)
                {
                    _microspurThreshold = value;
                    RaisePropertyChanged(() => MicrospurThreshold);
                }
            }
        }

        public bool IsShowProtocolInWorkSheet
        {
            get
            {
                return _isShowProtocolInWorkSheet;
            }
            private set
            {
                if (_isShowProtocolInWorkSheet != value)
                {
                    _isShowProtocolInWorkSheet = value;
                    RaisePropertyChanged(() => IsShowProtocolInWorkSheet);
                }
            }
        }

        public Unit GAUnit
        {
            get
            {
                return _gaUnit;
            }
            // Falls back to Unit.week when the display format cannot be parsed.
            private set
            {
                if (_gaUnit != value)
                {
                    _gaUnit = value;
                    RaisePropertyChanged(() => GAUnit);
                }
            }
        }

        public bool ShowGAByLMP
        {
            get
            {
                return _showGabyLmp;
            }
            private set
            {
                if (_showGabyLmp != value)
                {
                    _showGabyLmp = value;
                    RaisePropertyChanged(() => ShowGAByLMP);
                }
            }
        }

        public bool ShowItemDetailedInfo
        {
            get
            {
                return _showItemDetailedInfo;
            }
            private set
            {
                if (_showItemDetailedInfo != value)
                {
                    _showItemDetailedInfo = value;
                    RaisePropertyChanged(() => ShowItemDetailedInfo);
                }
            }
        }

        public bool ShowPercentile
        {
            get
            {
                return _showPercentile;
            }
            private set
            {
                if (_showPercentile != value)
                {
                    _showPercentile = value;
                    RaisePropertyChanged(() => ShowPercentile);
                }
            }
        }

        public string AdornerDashLineType
        {
            get
            {
                return _adornerDashLineType;
            }
            private set
            {
                // String comparison here is by value, so setting the same text again raises
                // nothing.
                if (_adornerDashLineType != value)
                {
                    _adornerDashLineType = value;
                    RaisePropertyChanged(() => AdornerDashLineType);
                }
            }
        }

        public bool IsShowMeasureUI
        {
            get
            {
                return _isShowMeasureUi;
            }
            // Updated from the measure service, not from a system setting.
            private set
            {
                if (_isShowMeasureUi != value)
                {
                    _isShowMeasureUi = value;
                    RaisePropertyChanged(() => IsShowMeasureUI);
                }
            }
        }

        public double RelayoutResultWindowMaxHeight
        {
            get
            {
                return _relayoutResultWindowMaxHeight;
            }
            // The handler clamps this to the range 0.25 to 1 whenever the parameter exists.
            private set
            {
                if (!NumericTools.AlmostEquals(_relayoutResultWindowMaxHeight, value))
                {
                    _relayoutResultWindowMaxHeight = value;
                    RaisePropertyChanged(() => RelayoutResultWindowMaxHeight);
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Must run before the properties reflect the settings; until then they keep the field
        /// defaults above.
        /// </summary>
        public void Initialize()
        {
            // Without a setting manager every parameter field stays null, and the handler calls
            // below then give every property its fallback value.
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSettingManager != null)
            {
                // TryGetItem combined with the as cast makes a missing item and an item of another
                // parameter type behave the same: the field is null and no handler is attached.
                _showDepthGuideLine = systemSettingManager.Parameters.TryGetItem("ShowDepthGuideline") as BoolParameter;
                if (_showDepthGuideLine != null) _showDepthGuideLine.ValueChanged += OnShowDepthGuideLineChanged;

                _showCursorLine = systemSettingManager.Parameters.TryGetItem("ShowCursorLine") as BoolParameter;
                // The cursor line switch shares the stroke handler, because turning cursor lines
                // off makes the stroke transparent regardless of the stroke colour.
                if (_showCursorLine != null) _showCursorLine.ValueChanged += OnStrokeParameterValueChanged;

                // No cast here, because the cursor size handler works with any parameter type.
                _measureCursorSize = systemSettingManager.Parameters.TryGetItem("ShapeCursorSize");
                if (_measureCursorSize != null) _measureCursorSize.ValueChanged += OnMeasureCursorSizeChanged;

                _annotationFontSizeParam = systemSettingManager.Parameters.TryGetItem("AnnotationFontSize") as StringParameter;
                if (_annotationFontSizeParam != null) _annotationFontSizeParam.ValueChanged += OnAnnotationFontSizeChanged;

                _microspurThresholdParameter = systemSettingManager.Parameters.TryGetItem("MinCursorDistance") as StringParameter;
                if (_microspurThresholdParameter != null) _microspurThresholdParameter.ValueChanged += OnMicrospurThresholdChanged;

                _showProtocolInWorksheetParam = systemSettingManager.Parameters.TryGetItem("ShowProtocolInWorkSheet") as BoolParameter;
                if (_showProtocolInWorksheetParam != null) _showProtocolInWorksheetParam.ValueChanged += OnShowProtocolInWorkSheetChanged;

                _gaFormatParameter = systemSettingManager.Parameters.TryGetItem("GADisplayFormat") as StringParameter;
                if (_gaFormatParameter != null)
                {
                    _gaFormatParameter.ValueChanged += OnGADisplayFormatChanged;
                }

                _showGAByLMPParameter = systemSettingManager.Parameters.TryGetItem("ShowGaByLMP") as BoolParameter;
                if (_showGAByLMPParameter != null)
                {
                    _showGAByLMPParameter.ValueChanged += OnShowGAByLMPChanged;
                }

                _showItemDetailedInfoParameter = systemSettingManager.Parameters.TryGetItem("ShowItemDetailedInfo") as BoolParameter;
                if (_showItemDetailedInfoParameter != null)
                {
                    _showItemDetailedInfoParameter.ValueChanged += OnShowItemDetailedInfoChanged;
                }

                _showPercentileParameter = systemSettingManager.Parameters.TryGetItem("ShowPercentileAfterMeasure") as BoolParameter;
                if (_showPercentileParameter != null)
                {
                    _showPercentileParameter.ValueChanged += OnShowPercentileParameterValueChanged;
                }

                _strokeThicknessParameter = systemSettingManager.Parameters.TryGetItem("MeasureAdornerThickness") as FloatParameter;
                if (_strokeThicknessParameter != null)
                {
                    _strokeThicknessParameter.ValueChanged += OnStrokeThicknessParameterValueChanged;
                }

                _strokeParameter = systemSettingManager.Parameters.TryGetItem("MeasureAdornerStroke") as StringParameter;
                if (_strokeParameter != null)
                {
                    _strokeParameter.ValueChanged += OnStrokeParameterValueChanged;
                }

                _adornerDashLineParameter = systemSettingManager.Parameters.TryGetItem("MeasureAdornerDashLine") as StringParameter;
                if (_adornerDashLineParameter != null)
                {
                    _adornerDashLineParameter.ValueChanged += OnAdornerDashLineParameterValueChanged;
                }

                _relayoutResultWindowMaxHeightParameter = systemSettingManager.Parameters.TryGetItem("RelayoutResultWindowMaxHeight") as FloatParameter;
                if (_relayoutResultWindowMaxHeightParameter != null)
                {
                    _relayoutResultWindowMaxHeightParameter.ValueChanged += OnRelayoutResultWindowMaxHeightParameterValueChanged;
                }
            }

            // Initial synchronisation; each handler reads its parameter field directly and ignores
            // sender and arguments, so null or this works equally.
            OnShowDepthGuideLineChanged(null, null);
            OnMeasureCursorSizeChanged(null, null);
            OnAnnotationFontSizeChanged(null, null);
            OnShowProtocolInWorkSheetChanged(null, null);
            OnMicrospurThresholdChanged(null, null);
            OnGADisplayFormatChanged(null, EventArgs.Empty);
            OnShowGAByLMPChanged(null, EventArgs.Empty);
            OnShowItemDetailedInfoChanged(null, EventArgs.Empty);
            OnShowPercentileParameterValueChanged(null, EventArgs.Empty);
            OnStrokeThicknessParameterValueChanged(this, EventArgs.Empty);
            OnStrokeParameterValueChanged(this, EventArgs.Empty);
            OnAdornerDashLineParameterValueChanged(this, EventArgs.Empty);
            OnRelayoutResultWindowMaxHeightParameterValueChanged(this, EventArgs.Empty);

            Calliper = Callipers.XCross;

            // Subscribes to measure state changes so IsShowMeasureUI follows the service; the call
            // after it sets the starting value.
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            if (measureService != null)
            {
                measureService.StateChanged += OnMeasureStateChanged;
            }

            OnMeasureStateChanged(this, null);
        }

        /// <summary>
        /// Example: a stored value of 0.1 becomes 0.25, 1.5 becomes 1 and 0.6 is kept; without the
        /// parameter the value is 0.75.
        /// </summary>
        private void OnRelayoutResultWindowMaxHeightParameterValueChanged(object sender, EventArgs e)
        {
            double newValue = 0.75;
            if (_relayoutResultWindowMaxHeightParameter != null)
            {
                newValue = _relayoutResultWindowMaxHeightParameter.Value;
                newValue = Math.Min(1, Math.Max(0.25, newValue));
            }

            RelayoutResultWindowMaxHeight = newValue;
        }

        /// <summary>
        /// Ignores the event arguments and asks the service again each time, so the initial call
        /// with null arguments works; with no service the measure UI counts as hidden.
        /// </summary>
        private void OnMeasureStateChanged(object sender, NotifyEventArgs<BaseState> e)
        {
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            IsShowMeasureUI = measureService != null && measureService.IsShowMeasureUI;
        }

        /// <summary>
        /// The default dash text applies only when the parameter is missing; an empty or any other
        /// string value is passed through unchanged.
        /// </summary>
        private void OnAdornerDashLineParameterValueChanged(object sender, EventArgs e)
        {
            const string adornerDefaultDashLine = "DashLine:1,7";
            string newValue = adornerDefaultDashLine;
            if (_adornerDashLineParameter != null)
            {
                newValue = _adornerDashLineParameter.Value;
            }

            AdornerDashLineType = newValue;
        }

        /// <summary>
        /// A thickness of 2 is used only when the parameter is missing; otherwise the stored value
        /// is taken as is, without range checks.
        /// </summary>
        private void OnStrokeThicknessParameterValueChanged(object sender, EventArgs e)
        {
            const double defaultThickness = 2;
            var newValue = defaultThickness;
            if (_strokeThicknessParameter != null)
            {
                newValue = _strokeThicknessParameter.Value;
            }

            StrokeThickness = newValue;
        }

        /// <summary>
        /// The boolean handlers all follow this rule: a missing parameter means false.
        /// </summary>
        private void OnShowPercentileParameterValueChanged(object sender, EventArgs e)
        {
            ShowPercentile = _showPercentileParameter != null && _showPercentileParameter.Value;
        }

        private void OnShowGAByLMPChanged(object sender, EventArgs e)
        {
            ShowGAByLMP = _showGAByLMPParameter != null && _showGAByLMPParameter.Value;
        }

        private void OnShowItemDetailedInfoChanged(object sender, EventArgs e)
        {
            ShowItemDetailedInfo = _showItemDetailedInfoParameter != null && _showItemDetailedInfoParameter.Value;
        }

        private void OnShowProtocolInWorkSheetChanged(object sender, EventArgs e)
        {
            IsShowProtocolInWorkSheet = _showProtocolInWorksheetParam != null && _showProtocolInWorksheetParam.Value;
        }

        private void OnShowDepthGuideLineChanged(object sender, EventArgs e)
        {
            ShowDepthGuideLine = _showDepthGuideLine != null && _showDepthGuideLine.Value;
        }

        /// <summary>
        /// Priority: cursor lines switched off gives a transparent stroke; otherwise a non-empty
        /// stroke parameter is parsed as a colour; otherwise _normalStroke is used. A missing
        /// cursor line parameter counts as lines shown.
        /// </summary>
        private void OnStrokeParameterValueChanged(object sender, EventArgs e)
        {
            Brush stroke = _normalStroke;
            if (_showCursorLine != null && !_showCursorLine.Value)
            {
                stroke = Brushes.Transparent;
            }
            else if (_strokeParameter != null && !string.IsNullOrEmpty(_strokeParameter.Value))
            {
                try
                {
                    var converter = new BrushConverter();
                    // The stored text has no leading hash, so one is added; for example "FF0000"
                    // becomes "#FF0000", an opaque red brush.
                    stroke = (Brush)converter.ConvertFromInvariantString(string.Format("#{0}", _strokeParameter.Value));
                }
                catch (Exception)
                {
                    // Any conversion failure falls back to the normal stroke instead of leaving
                    // the previous brush.
                    stroke = _normalStroke;
                }
            }

            Stroke = stroke;
        }

        /// <summary>
        /// Takes the size from the text after the first "x"; for example "16x16" yields 16, while
        /// text without an "x" leaves the size at 10.
        /// </summary>
        private void OnMeasureCursorSizeChanged(object sender, EventArgs args)
        {
            var newSize = 10;
            if (_measureCursorSize != null)
            {
                var strSize = _measureCursorSize.GetAsString();
                // An index of -1 means no entry is selected, so the default value's text is used
                // and the matching index is written back when the metadata is an enum list.
                if (_measureCursorSize.Index == -1)
                {
                    strSize = _measureCursorSize.Default.DefaultValue.ToString();
                    var enumMeta = _measureCursorSize.Meta as Alsaren.Models.Base.ParamMetas.EnumMeta;
                    if (enumMeta != null)
                    {
                        _measureCursorSize.Index = enumMeta.IndexOf(strSize);
                    }
                }

                var x = strSize.IndexOf("x");
                // int.Parse throws if the text after the "x" is not a whole number, so the option
                // texts must keep that form.
                if (x != -1) newSize = int.Parse(strSize.Substring(x + 1));
            }

            CalliperSize = newSize;
        }

        /// <summary>
        /// A missing, empty or non-numeric value gives the default size of 18; double.TryParse uses
        /// the current culture, so the decimal separator depends on it.
        /// </summary>
        private void OnAnnotationFontSizeChanged(object sender, EventArgs e)
        {
            double size;
            if (_annotationFontSizeParam != null && !string.IsNullOrEmpty(_annotationFontSizeParam.Value) &&
                double.TryParse(_annotationFontSizeParam.Value, out size))
            {
                FontSize = size;
            }
            else
            {
                FontSize = 18;
            }
        }

        /// <summary>
        /// Negative infinity stands for no threshold, so any comparison of a distance against it is
        /// above the threshold.
        /// </summary>
        private void OnMicrospurThresholdChanged(object sender, EventArgs e)
        {
            double value;
            MicrospurThreshold = TryParseDouble(_microspurThresholdParameter, out value) ? value : double.NegativeInfinity;
        }

        /// <summary>
        /// Parsing ignores case, so "WEEK" and "week" both select Unit.week; any failure also gives
        /// Unit.week.
        /// </summary>
        private void OnGADisplayFormatChanged(object sender, EventArgs e)
        {
            Unit result;
            if (_gaFormatParameter != null && !string.IsNullOrEmpty(_gaFormatParameter.Value) &&
                Enum.TryParse(_gaFormatParameter.Value, true, out result))
            {
                GAUnit = result;
            }
            else
            {
                GAUnit = Unit.week;
            }
        }

        /// <summary>
        /// A missing or empty parameter is replaced by the text "OFF", which never parses as a
        /// number, so the method returns false with value set to zero.
        /// </summary>
        private static bool TryParseDouble(StringParameter parameter, out double value)
        {
            string str = parameter != null && !string.IsNullOrEmpty(parameter.Value) ? parameter.Value : "OFF";
            return double.TryParse(str, out value);
        }
    }
}
