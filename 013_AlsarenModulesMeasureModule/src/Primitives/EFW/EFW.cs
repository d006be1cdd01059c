/*
 * Keeps one estimated-fetal-weight calculation method per exam and refreshes EFW, GA(EFW) and
 * EDD(EFW) results whenever that method, the selected fetus, the measurement state or the relevant
 * settings change. A static registry lists every formula group, wraps each candidate method as an
 * EFWMethod, and collects the union of the measurement names any method depends on. The chosen
 * group comes from the EFWTable setting. Its working method is either the group's preferred method
 * or, in auto mode, the one matched against the measurements present in the selected fetus's
 * folders. Manual choices are saved to a per-user XML file and read back, together with a built-in
 * file, at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    public class EFW
    {
        /// <summary>
        /// Written alongside the saved preference list and compared on load; a file saved with any
        /// other version is ignored.
        /// </summary>
        private static readonly Version Version = new Version(1, 0);
        private const string PreferMethodConfigFileName = "EFWPrefer.xml";
        private readonly IMeasureService _measureService;
        private readonly MeasureServiceImpl.MeasuredResults _measuredResults;
        private readonly string _userPreferMethodConfig;
        private bool _autoMethod;
        private FetusNode _fetusNode;
        private IEFWMethodGroup _methodGroup;
        private BaseType _workingMethod;
        /// <summary>
        /// These two keys, together with "EFW", are the exact result names that
        /// UpdateExistingResults adds to or removes from each measured feature.
        /// </summary>
        private const string GA = "GA(EFW)";
        private const string EDD = "EDD(EFW)";
        private static readonly NotificationList<IEFWMethodGroup> _availableMethodGroup;
        private static readonly NamedList<IEFWMethod> _availableMethods;
        private static readonly NotificationList<string> _dependentItems;

        public event EventHandler WorkingMethodChanged;

        public event EventHandler MethodGroupChanged;

        public event EventHandler AutoMethodChanged;

        /// <summary>
        /// Turning auto on subscribes to result-tree changes and picks a method at once from the
        /// current fetus; turning it off restores the group's preferred method and detaches from
        /// the fetus node.
        /// </summary>
        public bool AutoMethod
        {
            get { return _autoMethod; }
            set
            {
                if (_autoMethod != value)
                {
                    _autoMethod = value;

                    if (_autoMethod)
                    {
                        // Lets a fetus node that appears later in the results be picked up as
                        // well, not only changes of the selected index.
                        _measuredResults.ChildNodesChanged += OnObstetricDataProviderSelectedFetusIndexChanged;
                        OnObstetricDataProviderSelectedFetusIndexChanged(null, null);
                    }
                    else
                    {
                       // Reads MethodGroup, so the group must already be set; the constructor
                       // therefore applies the EFWTable setting before AutoEFWCalculator.
                       MethodGroup.WorkingMethod = ((EFWMethodGroup)MethodGroup).PreferMethod;
                        _measuredResults.ChildNodesChanged -= OnObstetricDataProviderSelectedFetusIndexChanged;
                        // Setting null sends a synthetic removal for every folder, so no folder
                        // handler stays attached.
                        FetusNode = null;
                    }

                    OnAutoMethodChanged();
                }
            }
        }

        /// <summary>
        /// Tracks the selected fetus's node only while in auto mode, and keeps one
        /// ChildNodesChanged handler on it and one on each of its folders.
        /// </summary>
        private FetusNode FetusNode
        {
            get { return _fetusNode; }
            set
            {
                if (!ReferenceEquals(_fetusNode, value))
                {
                    if (_fetusNode != null)
                    {
                        _fetusNode.ChildNodesChanged -= OnFetusNodeChildNodesChanged;
                        // Sends a removal of all current folders so that their handlers are
                        // unsubscribed before the node is replaced.
                        OnFetusNodeChildNodesChanged(null, new CollectionChangedArgs<FolderNode>(_fetusNode.ToList(), null));
                    }

                    _fetusNode = value;
                    if (_fetusNode != null)
                    {
                        _fetusNode.ChildNodesChanged += OnFetusNodeChildNodesChanged;
                        // Treats every existing folder as newly added, which subscribes to it and
                        // immediately re-runs method matching against its contents.
                        OnFetusNodeChildNodesChanged(null, new CollectionChangedArgs<FolderNode>(null, _fetusNode.ToList()));
                    }                    
                }
            }
        }

        public IEFWMethodGroup MethodGroup
        {
            get { return _methodGroup; }
            private set
            {
                if (!ReferenceEquals(_methodGroup, value))
                {
                    if (_methodGroup != null)
                    {
                        _methodGroup.WorkingMethodChanged -= OnMethodGroupWorkingMethodChanged;
                    }

                    _methodGroup = value;
                    if (_methodGroup != null)
                    {
                        _methodGroup.WorkingMethodChanged += OnMethodGroupWorkingMethodChanged;

                        // In manual mode a newly chosen group starts on its preferred method; in
                        // auto mode the folder handlers choose the method instead.
                        if (!AutoMethod)
                        {
                            _methodGroup.WorkingMethod = ((EFWMethodGroup)_methodGroup).PreferMethod;
                        }
                    }

                    OnMethodGroupChanged();
                    // Called directly so that WorkingMethod follows the new group even if the
                    // group raised no event of its own.
                    OnMethodGroupWorkingMethodChanged(null, null);
                }
            }
        }

        public BaseType WorkingMethod
        {
            get { return _workingMethod; }
            private set
            {
                if (_workingMethod != value)
                {
                    _workingMethod = value;

                    // Runs before the preference is saved, so existing results are recomputed with
                    // the new method even when the save fails.
                    UpdateExistingResults();

                    // Only choices made in manual mode are stored as preferences; methods picked
                    // automatically, null and None never overwrite what the user chose.
                    if (!AutoMethod && _workingMethod != null && _workingMethod != MeasureTypes.None)
                    {
                        ((EFWMethodGroup)MethodGroup).DefaultPreferMethod.SetPriorityValue(ParameterMetaPriorities.UserDefined, WorkingMethod);

                        try
                        {
                            var preferMethods = _availableMethodGroup.Cast<EFWMethodGroup>().Where(x => x.HasUserDefinePrefer);
                            // Each entry reads "AuthorName:PreferMethod", the same format that
                            // UpdateDefaultPreferMethod splits on ':' to look up the group and the
                            // candidate Id.
                            var preferMethodList = preferMethods.Select(x => string.Format("{0}:{1}", x.AuthorName, x.PreferMethod)).ToList();
                            SerializeHelper.XmlSerialize(preferMethodList, _userPreferMethodConfig, Version);
                        }
                        catch (Exception ex)
                        {
                            // A failed save is only logged; the new working method stays in effect
                            // for this session.
                            Logger.WriteLineError("Failed to save EFW prefer method. Error:{0}.", ex);
                        }
                    }

                    OnWorkingMethodChanged();
                }
            }
        }

        public IReadableList<IEFWMethodGroup> AvailableMethodGroup
        {
            get { return _availableMethodGroup; }
        }

        public IReadableList<string> AvailableGrowthAgeTables { get; private set; }

        public IReadableList<string> AvailableGrowthPercentileTables { get; private set; }

        public static IReadableList<string> DependentItems
        {
            get { return _dependentItems; }
        }

        public static INamedList<IEFWMethod> AvailableMethods
        {
            get { return _availableMethods; }
        }

        static EFW()
        {
            // Builds the registry once per process, shared by every EFW instance.
            _availableMethodGroup = new NotificationList<IEFWMethodGroup>(null, 4)
                                {
                                    new EFWbyCampbell(), new EFWbyHadlock(), new EFWbyHansmann(), new EFWbyJSUM(), 
                                    new EFWbyMerz(), new EFWbyOsaka(),
                                    new EFWbyRichards_Berkowitz(), new EFWbyShepard(), new EFWbyShepard_Warsof(), new EFWbyShinozuka(),
                                    new EFWbyTokyo()
                                };
            _availableMethods = new NamedList<IEFWMethod>(null, 4);
            _dependentItems = new NotificationList<string>(null, 4);

            foreach (var group in _availableMethodGroup)
            {
                foreach (var method in group.CandidateMethods)
                {
                    // One wrapper per candidate method; its Name is the method's ToString, which
                    // is the key UpdateExistingResults looks up with WorkingMethod.ToString().
                    _availableMethods.Add(new EFWMethod(group, method));

                    foreach (string item in group.GetDependentItems(method))
                    {
                        // Deduplicates, because several formulas share inputs such as AC.
                        if (!_dependentItems.Contains(item))
                        {
                            _dependentItems.Add(item);
                        }
                    }
                }
            }
        }

        internal EFW(IMeasureService measureService, MeasureServiceImpl.MeasuredResults measuredResults)
        {
            if (measureService == null) throw new ArgumentNullException("measureService");
            if (measuredResults == null) throw new ArgumentNullException("measuredResults");

            _measureService = measureService;
            _measuredResults = measuredResults;

            // initialize growth tables
            AvailableGrowthAgeTables = new NotificationList<string>(null, 4)
                                 {
                                     "Brenner", "Hadlock", "JSUM", "Osaka", "Shinozuka", "Williams"
                                 };

            // When no allow-list is configured, both properties refer to the same list object.
            if (FetalGrowthIndex.AllowedPercentileTables == null)
            {
                AvailableGrowthPercentileTables = AvailableGrowthAgeTables;
            }
            else
            {
                AvailableGrowthPercentileTables =
                    new NotificationList<string>(FetalGrowthIndex.AllowedPercentileTables.Intersect(AvailableGrowthAgeTables));
            }

            // load prefer configuration
            var configFileDirName = ResourceManager.GetValue("PathManager", "MeasureFolder", @"..\etc\measure");
            var builtInPreferMethodConfig = Path.Combine(ServiceManager.RootPath, configFileDirName, PreferMethodConfigFileName);
            _userPreferMethodConfig = Path.Combine(measureService.GetPath(false), PreferMethodConfigFileName);

            // The built-in file is applied at Root priority, then the user's file, the one the
            // WorkingMethod setter writes, at UserDefined priority.
            UpdateDefaultPreferMethod(builtInPreferMethodConfig, ParameterMetaPriorities.Root);
            UpdateDefaultPreferMethod(_userPreferMethodConfig, ParameterMetaPriorities.UserDefined);

            _measureService.StateChanged += MeasureServiceOnStateChanged;

            _measureService.Settings.SettingChanged += OnMeasureSettingChanged;
            _measureService.ObstetricDataProvider.SelectedFetusIndexChanged += OnObstetricDataProviderSelectedFetusIndexChanged;
            // Order matters: EFWTable sets MethodGroup before AutoEFWCalculator, and enabling auto
            // mode ends in MethodGroup.GetMatchedMethod.
            OnMeasureSettingChanged(null, new NotifyEventArgs<string>("EFWTable"));
            OnMeasureSettingChanged(null, new NotifyEventArgs<string>("AutoEFWCalculator"));
        }

        private void MeasureServiceOnStateChanged(object sender, NotifyEventArgs<BaseState> e)
        {
            UpdateExistingResults();
        }

        /// <summary>
        /// Applies saved preferences only to groups with more than one candidate method, since a
        /// group with a single method has nothing to choose. Unknown authors or Ids are skipped,
        /// and any read error is logged rather than thrown.
        /// </summary>
        private void UpdateDefaultPreferMethod(string filePath, ParameterMetaPriority priority)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    List<string> settings;
                    Version version;
                    if (SerializeHelper.XmlDeserialize(filePath, out settings, out version)
                        && version == Version && settings != null && settings.Count > 0)
                    {
                        // For example, "Hadlock:X" splits into ["Hadlock", "X"]; index 0 is
                        // matched to AuthorName and index 1 to a candidate's Id.
                        var settingsWithDifferentParts = settings.Select(x => x.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries)).ToList();
                        foreach (EFWMethodGroup group in AvailableMethodGroup.Where(x => x.CandidateMethods.Count > 1))
                        {
                            var prefer = settingsWithDifferentParts.Find(x => x[0] == group.AuthorName);
                            if (prefer != null)
                            {
                                var method = group.CandidateMethods.FirstOrDefault(x => x.Id == prefer[1]);
                                if(method != null)
                                {
                                    group.DefaultPreferMethod.SetPriorityValue(priority, method);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {                    Logger.WriteLineError("EFW.UpdatePreferMethod failed. error:{0}.", ex);
                }
            }
        }

        protected virtual void OnAutoMethodChanged()
        {
            var h = AutoMethodChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        protected virtual void OnMethodGroupChanged()
        {
            var h = MethodGroupChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rewrites EFW, GA and EDD on every non-replayed feature whose name is a dependent item,
        /// in every folder of the selected fetus. It does this only while an exam is open and
        /// measuring is Running; otherwise it does nothing.
        /// </summary>
        private void UpdateExistingResults()
        {
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            if (runningExam != null && runningExam.CurrentExam != null && !runningExam.CurrentExam.IsClosed && _measureService.State == MeasurementStatus.Running)
            {
                var fetusNode = _measuredResults.TryGetFetusNode(_measureService.ObstetricDataProvider.SelectedFetusIndex);
                var scanNode = _measureService.GetScanNode();

                if (fetusNode != null && scanNode != null)
                {
                    var fetusResult = scanNode.TryGetItem(_measureService.ObstetricDataProvider.SelectedFetusIndex.ToString(CultureInfo.InvariantCulture));
                    if (fetusResult != null)
                    {
                        if (WorkingMethod != null)
                        {
                            IEFWMethod efwMethod = _availableMethods.TryGetItem(WorkingMethod.ToString());
                            // Records the active method on the fetus's averaged OB info; this
                            // becomes null when the registry has no entry under that name.
                            fetusResult.AvgUsOBInfo.EFWMethod = efwMethod;
                        }
                    }

                    foreach (FolderNode folder in fetusNode)
                    {
                        foreach (MeasuredFeature feature in folder.OfType<MeasuredFeature>())
                        {
                            // Replayed features keep the values they already have.
                            if (feature.IsReplayed) continue;

                            if (DependentItems.Contains(feature.Name))
                            {
                                var representation = UpdateEFWValues(feature, folder, scanNode.ExamDate, scanNode.GestationalAge);
                                var values = RepresentationToFeatureValues(representation, _measureService.Settings);
                                foreach (var value in values)
                                {
                                    // Null means the value is not available under the current
                                    // method or settings, so a stale EFW, GA or EDD is removed
                                    // rather than left in place.
                                    if (value.Value == null)
                                    {
                                        feature.Values.Remove(value.Key);
                                    }
                                    else
                                    {
                                        feature.UpdateValue(value.Key, value.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Shared by the selected-fetus event and the result-tree event; both sender and args are
        /// ignored.
        /// </summary>
        private void OnObstetricDataProviderSelectedFetusIndexChanged(object sender, EventArgs e)
        {
            if (AutoMethod)
            {
                FetusNode = _measuredResults.TryGetFetusNode(_measureService.ObstetricDataProvider.SelectedFetusIndex);
            }

            UpdateExistingResults();
        }

        /// <summary>
        /// Keeps exactly one subscription per folder of the tracked fetus node and re-runs matching
        /// for each folder that is added.
        /// </summary>
        private void OnFetusNodeChildNodesChanged(object sender, CollectionChangedArgs<FolderNode> e)
        {
            foreach (var node in e.RemovedItems)
            {
                node.ChildNodesChanged -= OnFoldNodeChildNodesChanged;
            }

            foreach (var node in e.AddedItems)
            {
                node.ChildNodesChanged += OnFoldNodeChildNodesChanged;
                OnFoldNodeChildNodesChanged(node, null);
            }
        }

        /// <summary>
        /// In auto mode, matches on the names in the folder that changed. For Campbell, a folder
        /// containing "AC" gives EfwByCampbell; a folder without it gives None.
        /// </summary>
        private void OnFoldNodeChildNodesChanged(object sender, CollectionChangedArgs<IMeasuredFeature> e)
        {
            if (AutoMethod)
            {
                var folder = (FolderNode)sender;
                var items = folder.Select(x => x.Name);
                MethodGroup.WorkingMethod = MethodGroup.GetMatchedMethod(items);
            }
        }

        private void OnMeasureSettingChanged(object sender, NotifyEventArgs<string> e)
        {
            if (e.Instance == "EFWTable")
            {
                // First throws if no group's AuthorName equals the configured table name.
                MethodGroup = AvailableMethodGroup.First(x => x.AuthorName == _measureService.Settings.EFWTable);
            }
            else if (e.Instance == "AutoEFWCalculator")
            {
                AutoMethod = _measureService.Settings.AutoEFWCalculator;
            }
        }

        /// <summary>
        /// Falls back to None when there is no group, so the setter clears results rather than
        /// dereferencing null.
        /// </summary>
        private void OnMethodGroupWorkingMethodChanged(object sender, EventArgs e)
        {
            WorkingMethod = MethodGroup != null ? MethodGroup.WorkingMethod : MeasureTypes.None;
        }

        protected virtual void OnWorkingMethodChanged()
        {
            var h = WorkingMethodChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tries a cm conversion first, then mm, and returns NaN when the unit converts to neither,
        /// so callers get NaN instead of an exception.
        /// </summary>
        internal static double GetMeasuredValueInCm(FloatValue measureValue)
        {
            float valueInCm;
            if (UnitExtension.GetConvertibleUnits(Unit.cm).Contains(measureValue.Unit)
                && UnitExtension.TryConvertUnit(measureValue.Value, measureValue.Unit, Unit.cm, out valueInCm))
            {
                return valueInCm;
            }
            if (UnitExtension.GetConvertibleUnits(Unit.mm).Contains(measureValue.Unit)
                && UnitExtension.TryConvertUnit(measureValue.Value, measureValue.Unit, Unit.mm, out valueInCm))
            {
                return valueInCm;
            }
            return double.NaN;
        }

        /// <summary>
        /// Returns null when the working method is None, when the feature is not an input of that
        /// method, or when the estimate is NaN. Otherwise it combines the feature with the sibling
        /// values the method needs from the same folder, and attaches a growth index built from the
        /// EFWTable setting, the exam date and the LMP-based age.
        /// </summary>
        internal EFWRepresentation UpdateEFWValues(IMeasuredFeature feature, FolderNode folder, DateTime examDate, int? gaInDaysByLMP)
        {
            EFWRepresentation representation = null;
            if (WorkingMethod != MeasureTypes.None)
            {
                var methodDependents = MethodGroup.GetDependentItems(WorkingMethod);
                if (methodDependents.Contains(feature.Name))
                {
                    var methodParams = ValueReferenceProcessor.FindReferenceValues(folder, feature, methodDependents);
                    var efwValue = MethodGroup.EstimateFetalWeight(WorkingMethod, methodParams);
                    if (!float.IsNaN(efwValue.Value))
                    {
                        representation = new EFWRepresentation(efwValue, _measureService.Settings.EFWTable);
                        representation.FetalGrowthIndex = new FetalGrowthIndex(OBTableCategory.EFW, representation, "EFW", 
                            _measureService.Settings.EFWTable, _measureService.Settings.EFWTable, examDate, gaInDaysByLMP);
                    }
                }
            }
            return representation;
        }

        /// <summary>
        /// Always returns all three keys, so callers can tell which values to remove. A null
        /// representation gives EFW, GA and EDD as null.
        /// </summary>
        internal static IReadableDictionary<ValueBase> RepresentationToFeatureValues(EFWRepresentation representation, IMeasurementSettings setting)
        {
            // Must not change results name!
            var value = new NotifyDictionary<ValueBase>
                            {
                                {"EFW", null},
                                {GA, null},
                                {EDD, null},
                            };
            if (representation != null)
            {
                value["EFW"] = representation;

                // GA, EDD
                var index = representation.FetalGrowthIndex;
                // GA is given only when it is enabled and the growth-age lookup did not fail; it
                // is stored in days and shown in the configured GA unit.
                if (setting.ShowGA && index.GrowthAge.Status != GrowthIndexValueStatus.Failed)
                {
                    value[GA] = new FloatValue(GA)
                            {
                                WorksheetAffinity = false,
                                Description = GA,
                                Unit = Unit.day,
                                TargetUnit = setting.GAUnit,
                                Value = index.GrowthAge.Days,
                            };
                }

                // EDD is stored as a date's tick count, in tick units for both storage and
                // display.
                if (setting.ShowEDD && index.EstimateDueDate != null)
                {
                    value[EDD] = new FloatValue(EDD)
                    {
                        WorksheetAffinity = false,
                        Description = EDD,
                        Value = index.EstimateDueDate.Value.Ticks,
                        Unit = Unit.Tick,
                        TargetUnit = Unit.Tick,
                    };
                }
            }

            return value;
        }
        
        /// <summary>
        /// Wraps one method of one group so it can be listed by name and evaluated on its own.
        /// Results are always expressed in grams.
        /// </summary>
        private class EFWMethod : IEFWMethod, INamedObject<string>
        {
            private readonly IEFWMethodGroup _methodGroup;
            private readonly BaseType _method;

            public IReadableList<string> DependentItems { get; private set; }

            public string Name { get; private set; }

            public string AuthorName
            {
                get { return _methodGroup.AuthorName; }
            }

            public string Description { get; private set; }

            internal EFWMethod(IEFWMethodGroup methodGroup, BaseType method)
            {
                _methodGroup = methodGroup;
                _method = method;

                DependentItems = new NotificationList<string>(_methodGroup.GetDependentItems(method));
                var build = new StringBuilder(_methodGroup.AuthorName);
                build.Append("(");

                foreach (var item in DependentItems)
                {
                    build.Append(item).Append(",");
                }
                // Removes the trailing comma, so Campbell with dependent AC gives "Campbell(AC)".
                // With no dependents it removes the "(" instead.
                build.Remove(build.Length - 1, 1);
                build.Append(")");

                Description = build.ToString();
                Name = method.ToString();
            }

            public FloatValue EstimateFetalWeight(IEnumerable<FloatValue> parameters)
            {
                var efwValue = _methodGroup.EstimateFetalWeight(_method, parameters);
                return ConvertToGram(efwValue);
            }

            /// <summary>
            /// Converts to grams whatever the formula returned, for example a 1.5 kg estimate
            /// becomes 1500 g, and gives NaN if the unit cannot be converted. The display unit is
            /// taken from the formula's OutputUnit.
            /// </summary>
            private static FloatValue ConvertToGram(FloatValue efwValue)
            {
                float valueInGram;
                if (!UnitExtension.TryConvertUnit(efwValue.Value, efwValue.Unit, Unit.g, out valueInGram))
                {
                    valueInGram = float.NaN;
                }

                return new FloatValue("EFW")
                {
                    Value = valueInGram,
                    Unit = Unit.g,
                    TargetUnit = efwValue.OutputUnit
                };
            }

            public override string ToString()
            {
                return Description;
            }
        }
    }
}
