/*
 * Computes automatic Doppler trace measurements and publishes the ones the user has switched on.
 * After Initialize activates the Doppler trace function facade, the provider follows that
 * function's StateChanged event, and IsEnabled mirrors whether Doppler tracing is on, starting or
 * stopping a one-second timer. On each tick, and on each switch to enabled, it pulls the latest
 * trace, reduces per-cycle values over the most recent cycles through CalculateDopplerTrace, and
 * hands the named results to every AutoTraceItem. Each item's output is stored by name in the
 * Results dictionary, whose change callback forwards ResultsChanged. Item metadata is read in the
 * constructor from an XML file and two INI-style override files, and enable changes are written
 * back to an INI file.
 */
using System;
using Alsaren.DataTypes;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule 
{
    /// <summary>
    /// Holds the enabled state derived from the trace function, the per-item results and the item
    /// list; Items exposes the same AutoTraceItem instances through the public interface.
    /// </summary>
    internal class AutoMeasureProvider: IAutoMeasureProvider
    {
        #region Member Variables

        /// <summary>
        /// Created only in Initialize, so OnStateChanged and ForceCalculateValues, which
        /// dereference it, depend on Initialize having run; UnInitialize checks it for null
        /// instead.
        /// </summary>
        private FunctionFacade<IDopplerTraceFunction> _dopplerTraceFunctionFacade;
        /// <summary>
        /// Its Tick handler is attached in Initialize and detached in UnInitialize, while the
        /// IsEnabled setter only starts or stops it.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Keyed by item Name; every recalculation writes each item's Result here, which is null
        /// when the item is off or has no value.
        /// </summary>
        private readonly NotifyDictionary<FloatValue> _results;
        /// <summary>
        /// The concrete items are kept so the provider can call Calculate and reach Parameter;
        /// Items wraps this same collection for outside readers.
        /// </summary>
        private readonly NamedList<AutoTraceItem> _autoTraceItems;
        private bool _isEnabled;
        /// <summary>
        /// Base definition file, read from the measure folder at Root priority; it decides which
        /// items exist.
        /// </summary>
        private static readonly string ConfigFile = "AutoMeasureItems.xml";
        /// <summary>
        /// INI-style file holding only per-item enable values; read from the factory and user
        /// folders and written by SaveParameters.
        /// </summary>
        private static readonly string UserDefinedFile = "AutoMeasureItems.ini";
        /// <summary>
        /// Section name used when reading the INI files, written as the header by SaveParameters,
        /// and stored in each item's default token.
        /// </summary>
        private static readonly string ParamsSection = "AutoItems";
        /// <summary>
        /// Wraps AfterItemIsEnableChanged; OnItemEnableChanged disables conflicting items inside a
        /// PauseProcessing scope of this breaker.
        /// </summary>
        private ProcessingBreaker _itemIsEnableChangeTransaction;
        #endregion
        #region Constructor

        public AutoMeasureProvider()
        {
            // Built before the items are loaded, because each item receives OnItemEnableChanged,
            // which uses this breaker when an item is enabled.
            _itemIsEnableChangeTransaction = new ProcessingBreaker(AfterItemIsEnableChanged);
            _results = new NotifyDictionary<FloatValue>(OnResultsChanged);
            // File loading runs synchronously here; a missing or unreadable file yields fewer
            // items or no overrides rather than an exception.
            _autoTraceItems = new NamedList<AutoTraceItem>(LoadAutoTraceItems());
            Items = new NamedList<IAutoTraceItem>(_autoTraceItems);
            // Not started here; it runs only while IsEnabled is true.
            _timer = new DispatcherTimer
                         {
                             Interval = TimeSpan.FromSeconds(1)
                         };
        }

        #endregion

        #region Interface Implementation

        public void Initialize()
        {
            // The callback runs when the facade's underlying function changes, letting the
            // provider move its StateChanged subscription to the new function.
            _dopplerTraceFunctionFacade = new FunctionFacade<IDopplerTraceFunction>("DopplerTraceFunction", OnRegisterDopplerTraceFunctionEvents);
            _dopplerTraceFunctionFacade.Activate();
            _timer.Tick += OnTimeOut;
        }

        public void UnInitialize()
        {
            // The facade created in Initialize is the one being deactivated here.
            if (_dopplerTraceFunctionFacade != null)
            {
                _dopplerTraceFunctionFacade.DeActivate();
            }
            // Detaching Tick stops recalculation even though the timer's own enabled state is left
            // as it is.
            _timer.Tick -= OnTimeOut;
        }

        public event EventHandler<DictionaryChangedArgs<string, FloatValue>> ResultsChanged;

        public event EventHandler IsEnabledChanged;

        public IReadableList<IAutoTraceItem> Items { get; private set; }

        public IReadableDictionary<FloatValue> Results
        {
            get
            {
                return _results;
            }
        }

        /// <summary>
        /// Only OnStateChanged sets this. Assigning the current value does nothing; a real change
        /// toggles the timer, recomputes at once when turning on so Results are fresh without
        /// waiting a second, then raises IsEnabledChanged. Turning off leaves the last Results in
        /// place.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            private set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    _timer.IsEnabled = value;
                    if (_isEnabled)
                    {
                        ForceCalculateValues();
                    }
                    OnIsEnabledChanged();
                }
            }
        }

        #endregion

        #region Raise Event

        /// <summary>
        /// Subscribes to the new function and evaluates its state immediately, so IsEnabled follows
        /// it at once, then unsubscribes from the old function so only one function drives the
        /// provider.
        /// </summary>
        private void OnRegisterDopplerTraceFunctionEvents(FunctionChangedArgs<IDopplerTraceFunction> args)
        {
            var newFunction = args.NewFunction;
            if (newFunction != null)
            {
                newFunction.StateChanged+=OnStateChanged;
                OnStateChanged(newFunction, EventArgs.Empty);
            }
            var oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnStateChanged;
            }
        }

        private void OnResultsChanged(object sender, DictionaryChangedArgs<string, FloatValue> e)
        {
            var handler = ResultsChanged;
            if (handler != null) handler(this, e);
        }

        private void OnIsEnabledChanged()
        {
            var handler = IsEnabledChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // True only when a function exists and reports Doppler tracing on; every other case
            // disables the provider and stops the timer.
            IsEnabled = _dopplerTraceFunctionFacade.Function != null && _dopplerTraceFunctionFacade.Function.IsDopplerTraceEnable;
        }

        private void OnTimeOut(object sender, EventArgs e)
        {
            ForceCalculateValues();
        }
        #endregion
        #region Private和Internal工具方法

        /// <summary>
        /// values stays null when there is no function or trace, when AvgHeartCycle is zero or
        /// less, or when fewer cycles exist than AvgHeartCycle (e.g. AvgHeartCycle 3 with 2
        /// cycles). Passing null to each item resets its Result to null, so Results then hold null
        /// entries instead of numbers from an earlier pass.
        /// </summary>
        private void ForceCalculateValues()
        {
            INamedList<FloatValue> values = null;
            var function = _dopplerTraceFunctionFacade.Function;
            if (function != null)
            {
                var dopplerTrace = function.GetDopplerTrace();
                if (dopplerTrace != null && (dopplerTrace.CardiacCycles.Count >= dopplerTrace.AvgHeartCycle && dopplerTrace.AvgHeartCycle > 0))
                {
                    values = CalculateDopplerTrace(dopplerTrace);
                }
            }
            foreach (AutoTraceItem item in _autoTraceItems)
            {
                item.Calculate(values);
                _results[item.Name] = item.Result;
            }
        }

        /// <summary>
        /// Two paths: with AvgHeartCycle above zero and at least that many cycles, it reduces
        /// per-cycle values over the last AvgHeartCycle cycles and derives ratios, indices,
        /// pressure gradients and HR; otherwise, when both envelope bounds are given and neither is
        /// NaN or double.MinValue, it integrates the mean and max traces between them. A null trace
        /// or neither case gives an empty list.
        /// </summary>
        internal static INamedList<FloatValue> CalculateDopplerTrace(IDopplerTraceGeometry dopplerTrace, double envStart = double.NaN, double envEnd = double.NaN)
        {
            var autoItems = new NamedList<FloatValue>();
            if (dopplerTrace != null)
            {
                if (dopplerTrace.AvgHeartCycle > 0 && dopplerTrace.CardiacCycles.Count >= dopplerTrace.AvgHeartCycle)
                {
                    var heartCycles = new List<CardiacCycle>();
                    // Cycles are taken from the end, so heartCycles is ordered newest first; e.g.
                    // five cycles with AvgHeartCycle 3 picks positions 4, 3 and 2.
                    for (int i = 0; i < dopplerTrace.AvgHeartCycle; i++)
                    {
                        CardiacCycle cycle = dopplerTrace.CardiacCycles[dopplerTrace.CardiacCycles.Count - 1 - i];
                        heartCycles.Add(cycle);
                    }
                    Dictionary<int, List<Point>> maxTraceLineSegments = SplitTraceLineByHeartCycle(heartCycles, dopplerTrace.MaxTraceLine);
                    Dictionary<int, List<Point>> meanTraceLineSegments = SplitTraceLineByHeartCycle(heartCycles, dopplerTrace.MeanTraceLine);
                    // Start at the extremes so the first cycle always replaces them; after the
                    // loop they span from the earliest systole start to the latest diastole end of
                    // the chosen cycles.
                    double startPositionX = double.MaxValue;
                    double endPositionX = double.MinValue;
                    // 所有周期曲线的数据需要求取平均值或极值的先加入列表，但是只有获得前述计算结果用于换算医学参数之后才加入NamedList
                    var avgItems = new NamedList<StatisticValue>();
                    // Every statistic is averaged except Vmax, which keeps the sample of largest
                    // magnitude across cycles.
                    avgItems.Add(new StatisticValue("PS"));
                    avgItems.Add(new StatisticValue("ED"));
                    avgItems.Add(new StatisticValue("MD"));
                    avgItems.Add(new StatisticValue("Vmax", StatisticEnum.Max));
                    avgItems.Add(new StatisticValue("AT"));
                    avgItems.Add(new StatisticValue("Acceleration"));
                    avgItems.Add(new StatisticValue("TAMAX"));
                    avgItems.Add(new StatisticValue("TAMEAN"));
                    avgItems.Add(new StatisticValue("VTI"));
                    avgItems.Add(new StatisticValue("VTI(Mean)"));
                    avgItems.Add(new StatisticValue("MMPG"));
                    avgItems.Add(new StatisticValue("MPG"));

                    foreach (CardiacCycle heartCycle in heartCycles)
                    {
                        startPositionX = Math.Min(heartCycle.SystoleStart.X, startPositionX);
                        endPositionX = Math.Max(heartCycle.DiastoleEnd.X, endPositionX);
                        List<Point> maxTraceLineOfCycle;
                        // SplitTraceLineByHeartCycle creates an entry for every chosen cycle
                        // index, possibly empty; an empty list makes the values that depend on
                        // that trace NaN.
                        maxTraceLineSegments.TryGetValue(heartCycle.Index, out maxTraceLineOfCycle);
                        List<Point> meanTraceLineOfCycle;
                        meanTraceLineSegments.TryGetValue(heartCycle.Index, out meanTraceLineOfCycle);
                        var autoValues = CalculateHeartCycleRelevantValues(heartCycle, maxTraceLineOfCycle, meanTraceLineOfCycle);
                        foreach (var item in avgItems)
                        {
                            float value;
                            // NaN values are skipped, so each statistic covers only the cycles
                            // that produced a value; a statistic left with no samples becomes NaN
                            // and is dropped below.
                            if (autoValues.TryGetValue(item.Name, out value) && !float.IsNaN(value))
                            {
                                item.Add(value);
                            }
                        }
                    }

                    // Only statistics with at least one sample become outputs, which is why the
                    // lookups that follow may return null.
                    foreach (var item in avgItems)
                    {
                        var result = item.ToFloatValue();
                        if (result != null)
                        {
                            autoItems.Add(result);
                        }
                    }

                    var ps = autoItems.TryGetItem("PS");
                    var ed = autoItems.TryGetItem("ED");
                    var md = autoItems.TryGetItem("MD");
                    // The averaged TAMAX is passed as the third argument of GeneralFormulas.PI.
                    var at = autoItems.TryGetItem("TAMAX");
                    
                    // Derived outputs are added only when their inputs exist: PS with ED gives Max
                    // PG, both ratios and RI, plus PI when TAMAX exists; PS with MD gives RI(MD)
                    // and PI(MD) likewise. A NaN PI is not added.
                    if (ps != null)
                    {
                        if (ed != null)
                        {
                            autoItems.Add(ToFloatValue("Max PG", GeneralFormulas.MaxPG(ps.Value, ed.Value)));
                            // Averages keep the sign chosen by StatisticValue, so the ratios and
                            // RI are stored as magnitudes.
                            autoItems.Add(ToFloatValue("PS/ED", (float)Math.Abs(AbRatioCal.Calculate(ps.Value, ed.Value))));
                            autoItems.Add(ToFloatValue("ED/PS", (float)Math.Abs(AbRatioCal.Calculate(ed.Value, ps.Value))));
                            autoItems.Add(ToFloatValue("RI", Math.Abs(GeneralFormulas.RI(ps.Value, ed.Value))));

                            if (at != null)
                            {
                                var pi = GeneralFormulas.PI(ps.Value, ed.Value, at.Value);
                                if (!float.IsNaN(pi))
                                {
                                    autoItems.Add(ToFloatValue("PI", pi));
                                }
                            }
                        }
                        if (md != null)
                        {
                            autoItems.Add(ToFloatValue("RI(MD)", Math.Abs(GeneralFormulas.RI(ps.Value, md.Value))));
                            if (at != null)
                            {
                                var pi = GeneralFormulas.PI(ps.Value, md.Value, at.Value);
                                if (!float.IsNaN(pi))
                                {
                                    autoItems.Add(ToFloatValue("PI(MD)", pi));
                                }
                            }
                        }
                    }

                    var vmax = autoItems.TryGetItem("Vmax");
                    if (vmax != null)
                    {
                        // Vmax from the cycle path, whether averaged or not, always yields a Peak
                        // PG alongside it.
                        autoItems.Add(ToFloatValue("Peak PG", GeneralFormulas.Pressure(vmax.Value)));
                    }

                    // Width of the chosen cycles; e.g. a start of 1.0 and an end of 3.4 give 2.4,
                    // which feeds HR with the cycle count and is also stored as Ti Env. A zero
                    // width adds neither.
                    var timeLength = Math.Abs(endPositionX - startPositionX);
                    if (timeLength > 0)
                    {
                        var hr = GeneralFormulas.HR(dopplerTrace.AvgHeartCycle, timeLength);
                        autoItems.Add(ToFloatValue("HR", hr));
                        autoItems.Add(ToFloatValue("Ti Env", (float)timeLength));
                    }
                }
                else if (!double.IsNaN(envStart) && !double.IsNaN(envEnd) && !NumericTools.AlmostEquals(envStart, double.MinValue) && !NumericTools.AlmostEquals(envEnd, double.MinValue))
                {
                    // Envelope path. The max trace is processed second, so when both traces have
                    // points in range, its Ti Env and Vmax overwrite the mean trace's values.
                    float tiEnv, pv;
                    float envTime = float.NaN;
                    float vmax = float.NaN;
                    float ta, meanPG, vti;
                    if (TryCalculateByTrace(dopplerTrace.MeanTraceLine, envStart, envEnd, out vti, out tiEnv, out ta, out pv, out meanPG))
                    {
                        autoItems.Add(ToFloatValue("TAMEAN", ta));
                        autoItems.Add(ToFloatValue("VTI(Mean)", vti));
                        autoItems.Add(ToFloatValue("MMPG", meanPG));
                        envTime = tiEnv;
                        vmax = pv;
                    }
                    if (TryCalculateByTrace(dopplerTrace.MaxTraceLine, envStart, envEnd, out vti, out tiEnv, out ta, out pv, out meanPG))
                    {
                        autoItems.Add(ToFloatValue("TAMAX", ta));
                        autoItems.Add(ToFloatValue("VTI", vti));
                        autoItems.Add(ToFloatValue("MPG", meanPG));
                        envTime = tiEnv;
                        vmax = pv;
                    }
                    // Ti Env and Vmax are added once, from whichever trace last succeeded, so no
                    // name appears twice.
                    if (!float.IsNaN(envTime))
                    {
                        autoItems.Add(ToFloatValue("Ti Env", envTime));
                    }
                    if (!float.IsNaN(vmax))
                    {
                        autoItems.Add(ToFloatValue("Vmax", vmax));
                        autoItems.Add(ToFloatValue("Peak PG", GeneralFormulas.Pressure(vmax)));
                    }
                }
            }
            return autoItems;
        }

        /// <summary>
        /// Buckets trace points by cycle: a point goes to the first cycle, in the given order,
        /// whose range from systole start to diastole end contains it, using tolerant comparisons;
        /// points outside every cycle are dropped.
        /// </summary>
        private static Dictionary<int, List<Point>> SplitTraceLineByHeartCycle(List<CardiacCycle> heartCycles, IReadableList<DPoint> traceLine)
        {
            var result = new Dictionary<int, List<Point>>();
            if (heartCycles != null)
            {
                foreach (var cycle in heartCycles)
                {
                    result[cycle.Index] = new List<Point>();
                }
                foreach (var point in traceLine)
                {
                    foreach (CardiacCycle cycle in heartCycles)
                    {
                        if (NumericTools.AlmostNotLessThan(point.X, cycle.SystoleStart.X) && NumericTools.AlmostNotGreaterThan(point.X, cycle.DiastoleEnd.X))
                        {
                            result[cycle.Index].Add(point);
                            // Stopping at the first match keeps a point on a shared boundary from
                            // being counted in two adjacent cycles.
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Every key is always present and is NaN when its source is missing. The mean trace
        /// supplies VTI(Mean), TAMEAN, MMPG and a first Vmax; when the max trace has points, its
        /// VTI call overwrites vmax, and PS, ED, MD, AT and Acceleration are read from the cycle's
        /// landmark points.
        /// </summary>
        private static Dictionary<string, float> CalculateHeartCycleRelevantValues(CardiacCycle heartCycle, List<Point> maxTraceLineOfCycle, List<Point> meanTraceLineOfCycle)
        {
            var vmax = float.NaN;
            var vtiMean = float.NaN;
            var tamean = float.NaN;
            var meanpg = float.NaN;
            if (meanTraceLineOfCycle != null && meanTraceLineOfCycle.Count > 0)
            {
                float ta;
                vtiMean = GeneralFormulas.VTI(meanTraceLineOfCycle, out ta, out tamean, out vmax, out meanpg);
            }
            float vti = float.NaN;
            float tamax = float.NaN;
            float peakpg = float.NaN;
            float ps = float.NaN;
            float ed = float.NaN;
            float mind = float.NaN;
            float at = float.NaN;
            float acceleration = float.NaN;
            if (maxTraceLineOfCycle != null && maxTraceLineOfCycle.Count > 0)
            {
                float ta;//ignore
                vti = GeneralFormulas.VTI(maxTraceLineOfCycle, out ta, out tamax, out vmax, out peakpg);
                // These landmark values are read only when the max trace has points, so a cycle
                // with an empty max segment contributes none of them.
                ps = (float)heartCycle.PeakSystolic.Y;
                ed = (float)heartCycle.DiastoleEnd.Y;
                mind = (float)heartCycle.MinimumAbsoluteVelocity.Y;
                at = (float)(heartCycle.PeakSystolic.X - heartCycle.SystoleStart.X);
                // Acceleration is the velocity rise from systole start to peak divided by AT; e.g.
                // a rise of 0.6 over an AT of 0.12 gives 5.
                acceleration = (float)(Math.Abs(heartCycle.PeakSystolic.Y - heartCycle.SystoleStart.Y) / at);
            }
            // MPG and MMPG come from the same out position of GeneralFormulas.VTI, taken from the
            // max and the mean trace respectively.
            return new Dictionary<string, float>
                {
                    {"PS", ps},
                    {"ED", ed},
                    {"MD", mind},
                    {"Vmax", vmax},
                    {"AT", at},
                    {"Acceleration", acceleration},
                    {"TAMAX", tamax},
                    {"TAMEAN", tamean},
                    {"VTI", vti},
                    {"VTI(Mean)", vtiMean},
                    {"MPG", peakpg},
                    {"MMPG", meanpg}
                };
        }

        /// <summary>
        /// Keeps trace points whose X lies within envStart to envEnd, with tolerance, and runs
        /// GeneralFormulas.VTI on them. Returns false with every output NaN when the trace is null,
        /// empty or has no point in range. Here the first out value of VTI becomes tiEnv, while the
        /// per-cycle code discards it.
        /// </summary>
        private static bool TryCalculateByTrace(IReadableList<DPoint> traceLine, double envStart, double envEnd, out float vti, out float tiEnv, out float ta, out float pv, out float meanPG)
        {
            tiEnv = float.NaN;
            ta = float.NaN;
            pv = float.NaN;
            meanPG = float.NaN;
            vti = float.NaN;
            if (traceLine != null && traceLine.Count > 0)
            {
                var points = new List<Point>();
                foreach (var traceData in traceLine)
                {
                    if (NumericTools.AlmostNotLessThan(traceData.X, envStart) && NumericTools.AlmostNotGreaterThan(traceData.X, envEnd))
                    {
                        points.Add(traceData);
                    }
                }
                if (points.Count > 0)
                {
                    vti = GeneralFormulas.VTI(points, out tiEnv, out ta, out pv, out meanPG);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unknown ids fall back to Unit.None; a null or empty id throws before any lookup.
        /// </summary>
        private static FloatValue ToFloatValue(string id, float value)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            Unit unit;
            if (!DopplerTraceAvailableOutputs.TryGetValue(id, out unit))
            {
                unit = Unit.None;
            }

            return new FloatValue(id)
            {
                Value = value,
                Unit = unit
            };
        }

        /// <summary>
        /// Also acts as the allow-list of outputs: LoadAutoTraceItemsMeta keeps only XML items
        /// whose CalculateId is a key here.
        /// </summary>
        private static readonly Dictionary<string, Unit> DopplerTraceAvailableOutputs = new Dictionary<string, Unit>
                {
                    { "PS", Unit.ms}, { "ED", Unit.ms}, {"PS/ED", Unit.None}, {"ED/PS", Unit.None}, {"MD", Unit.ms}, {"HR", Unit.HR}, {"Acceleration", Unit.cms2 },
                    { "AT", Unit.msec }, { "PI", Unit.None}, {"PI(MD)", Unit.None}, {"RI", Unit.None}, {"RI(MD)", Unit.None}, { "Max PG", Unit.mmHg},
                    { "Vmax", Unit.ms}, { "Peak PG", Unit.mmHg }, { "TAMAX", Unit.ms }, { "TAMEAN", Unit.ms }, { "VTI", Unit.cm }, { "VTI(Mean)", Unit.cm }, { "MPG", Unit.mmHg },{ "MMPG", Unit.mmHg },
                    { "Ti Env", Unit.msec }
                };

        /// <summary>
        /// item is自动测量项
        /// </summary>
        private void OnItemEnableChanged(AutoTraceItem item)
        {
            // Only enabling has an effect: each named inverse item that exists is switched off,
            // which calls this method again for that item, but because it is being disabled the
            // chain ends there.
            if (item != null && item.IsEnabled)
            {
                using (_itemIsEnableChangeTransaction.PauseProcessing())
                {
                    foreach (var inverseName in item.InverseItems)
                    {
                        var inverseItem = _autoTraceItems.TryGetItem(inverseName);
                        if (inverseItem != null)
                        {
                            inverseItem.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Persists the enable values; this is the action the breaker wraps.
        /// </summary>
        private void AfterItemIsEnableChanged()
        {
            SaveParameters();
        }

        /// <summary>
        /// Layers metadata by priority: the XML file defines the items at Root, then the
        /// factory-default INI and then the user INI adjust the default enable values of items
        /// already defined. INI entries without a matching item are ignored.
        /// </summary>
        private IEnumerable<AutoTraceItem> LoadAutoTraceItems()
        {
            var filePath = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "MeasureFolder", @"..\etc\measure"), ConfigFile);
            var autoItems = LoadAutoTraceItemsMeta(filePath, ParameterMetaPriorities.Root);

            var customFolder = ResourceManager.GetValue<string>("PathManager", "UserDefinedMeasureFolder", "measure");
            var pathManager = ServiceManager.Instance.GetService<IPathManager>();
            var factoryMeasurePath = Path.Combine(pathManager.FactoryDefaultPath, customFolder);
            var factoryFilePath = Path.Combine(factoryMeasurePath, UserDefinedFile);
            UpdateAutoTraceItemsMeta(autoItems, factoryFilePath, ParameterMetaPriorities.FactoryDefault);
            var customPath = Path.Combine(ServiceManager.UserDefinedPath, customFolder, UserDefinedFile);
            UpdateAutoTraceItemsMeta(autoItems, customPath, ParameterMetaPriorities.UserDefined);
            return autoItems;
        }

        /// <summary>
        /// Builds an item from each OutPut element keyed by its id attribute; a repeated id updates
        /// the existing item rather than adding a second one. Items whose CalculateId is not a
        /// known output are discarded. Load errors are logged, and items parsed before the error
        /// are kept.
        /// </summary>
        private NamedList<AutoTraceItem> LoadAutoTraceItemsMeta(string fileName, ParameterMetaPriority priority)
        {
            var autoItems = new NamedList<AutoTraceItem>();
            if (File.Exists(fileName))
            {
                try
                {
                    using (var fileStream = new FileStream(fileName, FileMode.Open))
                    {
                        using (var reader = new StreamReader(fileStream))
                        {
                            var xmlDocument = new XmlDocument();
                            xmlDocument.Load(reader);
                            var xmlRoot = xmlDocument.DocumentElement;
                            if (xmlRoot != null)
                            {
                                foreach (XmlElement xmlNode in xmlRoot.ChildNodes)
                                {
                                    if (xmlNode.Name == "OutPut")
                                    {
                                        var key = xmlNode.GetAttribute(MeasureParam.IdKey);
                                        var autoItem = autoItems.TryGetItem(key);
                                        if (autoItem == null)
                                        {
                                            autoItem = new AutoTraceItem(key, OnItemEnableChanged);
                                            autoItem.SetDefaultInformation(xmlNode, priority);

                                            if (DopplerTraceAvailableOutputs.ContainsKey(autoItem.CalculateId))
                                            {
                                                autoItems.Add(autoItem);
                                            }
                                        }
                                        else
                                        {
                                            autoItem.SetDefaultInformation(xmlNode, priority);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Failed load autotrace meta from file: {0}", e.Message, fileName);
                }
            }
            // Makes inverse links symmetric: if A lists B, B is made to list A, so enabling either
            // one disables the other. Names without a matching item are left in the list and
            // skipped.
            foreach (var item in autoItems)
            {
                foreach (var inverseName in item.InverseItems)
                {
                    var inverseItem = autoItems.TryGetItem(inverseName);
                    if (inverseItem != null && !inverseItem.InverseItems.Contains(item.Name))
                    {
                        inverseItem.InverseItems.Add(item.Name);
                    }
                }
            }
            return autoItems;
        }

        /// <summary>
        /// Missing files are skipped silently and read errors are logged. Only the first AutoItems
        /// section is used, and each entry's raw value becomes the matching item's default enable
        /// value at the given priority.
        /// </summary>
        private void UpdateAutoTraceItemsMeta(NamedList<AutoTraceItem> autoTraceItems, string fileName, ParameterMetaPriority priority)
        {
            if (!File.Exists(fileName))
            {
                return;
            }
            try
            {
                var paramMetaLoader = new ParameterMetaLoader();
                using (var fileStream = new FileStream(fileName, FileMode.Open))
                {
                    var paramMetaSections = paramMetaLoader.LoadParamMetas(fileStream);
                    foreach (var paramMetaSection in paramMetaSections)
                    {
                        if (string.Equals(paramMetaSection.Name, ParamsSection))
                        {
                            foreach (var parameterMeta in paramMetaSection.Params)
                            {
                                var autoItem = autoTraceItems.TryGetItem(parameterMeta.Name);
                                if (autoItem != null)
                                {
                                    autoItem.SetDefaultInformation(parameterMeta, priority);
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed load autotrace meta from file: {0}", e.Message, fileName);
            }
        }

        /// <summary>
        /// Collects only items whose parameter has a default value and a dirty value; with none, no
        /// file is touched. The target is the factory folder when the ParamsPresetMode setting is
        /// true, otherwise the user folder.
        /// </summary>
        private void SaveParameters()
        {
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var preset = systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
          
            var preferPriority = ParameterMetaPriorities.UserDefined;
            if (preset != null && preset.Value)
            {
                preferPriority = ParameterMetaPriorities.FactoryDefault;
            }
            var preferItems = new List<BoolParameter>();
            foreach (var autoTraceItem in _autoTraceItems)
            {
                var parameter = autoTraceItem.Parameter;
                if (parameter.Default != null && parameter.Default.DefaultValue != null && parameter.ParamValueDirty)
                {
                    preferItems.Add(parameter);
                }
            }

            if (preferItems.Count <= 0)
            {
                return;
            }
            var customFolder = ResourceManager.GetValue<string>("PathManager", "UserDefinedMeasureFolder", "measure");
            var customPath = Path.Combine(ServiceManager.UserDefinedPath, customFolder);

            //如果是写入出厂值，要改变目标路径
            if (preferPriority == ParameterMetaPriorities.FactoryDefault)
            {
                var pathManager = ServiceManager.Instance.GetService<IPathManager>();
                customPath = Path.Combine(pathManager.FactoryDefaultPath, customFolder);
            }

            // The folder is created on demand so the first save does not fail on a fresh
            // installation.
            if (!Directory.Exists(customPath))
            {
                Directory.CreateDirectory(customPath);
            }
            var fileName = Path.Combine(customPath, UserDefinedFile);
            // FileMode.Create truncates any existing file, so it ends up holding exactly the
            // collected items; 8192*8 is a 65536-byte buffer, and WriteThrough asks the system to
            // write to disk without caching.
            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 8192*8, FileOptions.WriteThrough))
            {
                using (var streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.WriteLine("[{0}]", ParamsSection);
                    //key = value
                    foreach (var paramItem in preferItems)
                    {
                        // Produces one tab-indented name = value line per item under the section
                        // header, matching what UpdateAutoTraceItemsMeta reads back.
                        streamWriter.WriteLine("\t{0} = {1}", paramItem.Meta.Name, paramItem.GetAsString());
                    }
                    //空行结尾
                    streamWriter.WriteLine();
                }
            }
        }
        #endregion

        #region private和内嵌类

        /// <summary>
        /// One switchable output backed by a BoolParameter whose layered defaults come from the
        /// config files. CalculateId picks which computed value it reads, and Calculate copies that
        /// value, optionally rounded, into Result.
        /// </summary>
        private class AutoTraceItem : IAutoTraceItem, INamedObject<string>
        {
            #region Member Variables

            private readonly Action<AutoTraceItem> _enableChangedCallBack;
            private readonly BoolParameter _parameter;
            private string _alias;
            private string _description;
            #endregion
            #region Constructor

            internal AutoTraceItem(string name, Action<AutoTraceItem> enableChangedCallBack = null)
            {
                _parameter = new BoolParameter(new BoolMeta(name)) { Name = name };
                // An item whose files give no valid enable value keeps this false default.
                _parameter.SetDefaultInformation(new DefaultValueToken(name, false.ToString(), ParamsSection, ParameterMetaPriorities.Root));
                RelativeItems = new NotificationList<string>();
                InverseItems = new NotificationList<string>();
                _enableChangedCallBack = enableChangedCallBack;
            }

            #endregion
            #region Interface Implementation

            public string Name
            {
                get { return _parameter.Name; }
            }

            public string CalculateId
            {
                get
                {
                    // An alias from the XML base-type attribute lets the item keep its own Name
                    // while reading a different computed output.
                    return string.IsNullOrEmpty(_alias) ? Name : _alias;
                }
            }

            public string Description
            {
                get
                {
                    return string.IsNullOrEmpty(_description) ? Name : _description;
                }
            }


            public bool IsEnabled
            {
                get { return _parameter.Value; }
                set
                {
                    // Setting the same value fires nothing; the provider callback runs before
                    // IsEnabledChanged, so conflicting items are already off when listeners hear
                    // of this change.
                    if (_parameter.Value != value)
                    {
                        _parameter.Value = value;
                        if (_enableChangedCallBack != null)
                        {
                            _enableChangedCallBack(this);
                        }
                        OnIsEnabledChanged();
                    }
                }
            }

            public event EventHandler IsEnabledChanged;

            #endregion 
            #region Raise Event

            private void OnIsEnabledChanged()
            {
                var handler = IsEnabledChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
            #endregion
            #region Internal方法

            public FloatValue Result { get; private set; }
            /// <summary>
            /// Result is created once and then updated in place across ticks; it is reset to null
            /// when the item is off, values is null or CalculateId is absent, and a fresh object is
            /// made next time. With Digits 2, 1.23456 becomes 1.23.
            /// </summary>
            internal void Calculate(INamedList<FloatValue> values)
            {
                if (IsEnabled && values != null)
                {
                    var value = values.TryGetItem(CalculateId);
                    if (value != null)
                    {
                        var valueToCal = value.Value;
                        if (Result == null)
                        {
                            // TargetUnit is the configured unit, which may be null, and Unit is
                            // the computed value's unit; both are fixed when Result is created.
                            Result = new FloatValue(Name)
                                         {
                                             Description = Description,
                                             TargetUnit = Unit,
                                             Unit = value.Unit
                                         };
                        }
                        if (Digits.HasValue)
                        {
                            valueToCal = (float)Math.Round(valueToCal, Digits.Value);
                        }
                        Result.Value = valueToCal;
                        return;
                    }
                }
                Result = null;
            }

            private Unit? Unit { get; set; }
            private int? Digits { get; set; }
            public NotificationList<string> RelativeItems { get; private set; }

            public NotificationList<string> InverseItems { get; private set; }

            public BoolParameter Parameter
            {
                get { return _parameter; }
            }

            /// <summary>
            /// Each attribute overrides only when present and parsable, so a later file can change
            /// some fields and leave the rest. Relative and inverse lists are replaced from
            /// semicolon-separated text, e.g. A;B gives A and B. The enable text must parse as a
            /// bool, and the raw string is then stored as the default at the given priority.
            /// </summary>
            internal void SetDefaultInformation(XmlElement xmlElement, ParameterMetaPriority priority)
            {
                if (xmlElement != null)
                {
                    var digitsString = xmlElement.GetAttribute("Digits");
                    int digits;
                    if (!string.IsNullOrEmpty(digitsString) && int.TryParse(digitsString, out digits))
                    {
                        Digits = digits;
                    }

                    var unitString = xmlElement.GetAttribute(MeasureParam.UnitKey);
                    Unit unit;
                    if (!string.IsNullOrEmpty(unitString) && Enum.TryParse(unitString, out unit))
                    {
                        Unit = unit;
                    }

                    var aliasString = xmlElement.GetAttribute(MeasureParam.BaseTypeKey);
                    if (!string.IsNullOrEmpty(aliasString))
                    {
                        _alias = aliasString;
                    }

                    var descriptionString = xmlElement.GetAttribute(MeasureParam.DescriptionKey);
                    if (!string.IsNullOrEmpty(descriptionString))
                    {
                        _description = descriptionString;
                    }

                    var relativeItemsString = xmlElement.GetAttribute(MeasureParam.RelativeItemsKey);
                    if (!string.IsNullOrEmpty(relativeItemsString))
                    {
                        var relativeItems = relativeItemsString.Split(';');
                        RelativeItems.Clear();
                        RelativeItems.AddRange(relativeItems);
                    }
                    var inverseItemsString = xmlElement.GetAttribute(MeasureParam.InverseItemsKey);
                    if (!string.IsNullOrEmpty(inverseItemsString))
                    {
                        var inverseItems = inverseItemsString.Split(';');
                        InverseItems.Clear();
                        InverseItems.AddRange(inverseItems);
                    }
                    var isEnabledString = xmlElement.GetAttribute(MeasureParam.IsEnabledKey);
                    bool isEnabled;
                    if (!string.IsNullOrEmpty(isEnabledString) && bool.TryParse(isEnabledString, out isEnabled))
                    {
                        _parameter.SetDefaultInformation(new DefaultValueToken(Name, isEnabledString, ParamsSection, priority));
                    }
                }
            }

            /// <summary>
            /// INI values are passed on as raw text, with no bool check at this point.
            /// </summary>
            internal void SetDefaultInformation(ParameterMeta parameterMeta, ParameterMetaPriority priority)
            {
                if (parameterMeta != null)
                {
                    _parameter.SetDefaultInformation(new DefaultValueToken(Name, parameterMeta.RawValue, ParamsSection, priority));
                }
            }
            #endregion
        }

       
        /// <summary>
        /// A named list of per-cycle samples reduced to one value by the chosen statistic; a
        /// StatisticEnum other than Average or Max leaves Unknow, which throws when ToFloatValue
        /// runs.
        /// </summary>
        private class StatisticValue : List<float>, INamedObject<string>
        {
            private readonly string _id;
            private readonly Func<float> _calculator;

            public string Name
            {
                get { return _id; }
            }

            public StatisticValue(string id, StatisticEnum statistic = StatisticEnum.Average)
            {
                _id = id;
                if (string.IsNullOrEmpty(_id))
                {
                    throw new ArgumentNullException("id");
                }
                _calculator = Unknow;
                switch (statistic)
                {
                    case StatisticEnum.Average:
                        _calculator = CalAverage;
                        break;
                    case StatisticEnum.Max:
                        _calculator = CalMax;
                        break;
                }
            }

            /// <summary>
            /// Averages magnitudes, then applies the majority sign, with zero counted as forward
            /// and ties going positive. Example: 0.8, -0.6, 0.4 gives total 1.8, mean 0.6 and sign
            /// +1, so 0.6; with -0.8, -0.6, 0.4 the result is -0.6.
            /// </summary>
            private float CalAverage()
            {
                if (Count <= 0)
                {
                    return float.NaN;
                }
                var total = 0f;
                var forward = 0;
                var reverse = 0;
                foreach (var value in this)
                {
                    total += Math.Abs(value);
                    if (value < 0)
                    {
                        reverse++;
                    }
                    else
                    {
                        forward++;
                    }
                }
                var sign = forward >= reverse ? 1 : -1;
                return sign*(total/Count);
            }

            /// <summary>
            /// Returns the sample of largest magnitude with its sign, e.g. 0.5 and -0.9 give -0.9;
            /// the first of equal magnitudes wins, and all-zero samples give 0.
            /// </summary>
            private float CalMax()
            {
                if (Count <= 0)
                {
                    return float.NaN;
                }
                var max = 0f;
                foreach (var value in this)
                {
                    if (Math.Abs(value) > Math.Abs(max))
                    {
                        max = value;
                    }
                }
                return max;
            }

            private float Unknow()
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// A NaN from the statistic, as with no samples, yields null, which callers treat as no
            /// output; the unit comes from the same table ToFloatValue uses.
            /// </summary>
            public FloatValue ToFloatValue()
            {
                var avgValue = _calculator();
                if (!float.IsNaN(avgValue))
                {
                    Unit unit;
                    if (!DopplerTraceAvailableOutputs.TryGetValue(Name, out unit))
                    {
                        unit = Unit.None;
                    }

                    return new FloatValue(Name)
                    {
                        Value = avgValue,
                        Unit = unit
                    };
                }
                return null;
            }
        }
        #endregion
    }
}
