/*
 * Loads obstetric reference tables (GA, FG and, when the product enables it, EFW) from XML files
 * on disk, grouped by author, and answers lookups on them: authors, table descriptions, whether a
 * table exists, its priority, the loaded table itself, and percentiles or gestational ages
 * computed from a table row. GA and FG tables combine a root folder with a user-defined folder,
 * with the root tables winning any clash, and loaded tables are cached. The provider also follows
 * the running exam's fetus count and the working application, keeping TotalFetuses and
 * SelectedFetusIndex current and raising change events. It also loads fetal BPS scoring methods
 * from XML through named parsers. The constructor loads all tables; Initialize must be called
 * afterwards to hook the exam and application events.
 */
using System;
using NormalDistribution = MathNet.Numerics.Distributions.Normal;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Mode.Interfaces;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    internal class ObstetricDataProvider : IObstetricDataProvider
    {
    	/// <summary>
    	/// Supplies WorkingApplication and its change event; Initialize subscribes to that event,
    	/// and the application decides whether a fetus is selected.
    	/// </summary>
    	private readonly IMeasureService _measureServiceImpl;
    	private readonly MeasureServiceImpl.MeasuredResults _measureResults;
        /// <summary>
        /// Set in Initialize; its CurrentExamChanged event drives the fetus bookkeeping.
        /// </summary>
        private IRunningExam _runningExam;
        /// <summary>
        /// The exam whose OBInfo is currently subscribed; kept so the handler can be removed when
        /// the exam changes.
        /// </summary>
        private ExamInfo _currentExam;
        /// <summary>
        /// -1 when the working application is not obstetric, otherwise 0; written only through
        /// SelectedFetusIndex so the change event fires.
        /// </summary>
        private int _selectedFetusIndex;
        public event EventHandler SelectedFetusIndexChanged;
        public event EventHandler TotalFetusesChanged;

        /// <summary>
		/// EFW模块计算类
		/// </summary>
		public EFW EFW { get; internal set; }

        /// <summary>
        /// Tables already built by OBTable.Load, searched by description in GetOBTable so each
        /// description is loaded only once; entries are never removed.
        /// </summary>
        private readonly List<OBTable> _cachedOBTables;
        /// <summary>
        /// Assigned only when the SupportEFW product setting is non-zero; otherwise it stays null.
        /// </summary>
        private readonly Dictionary<string, List<OBTableDescription>> _efwTables;
        /// <summary>
        /// Current GA map: root tables plus user-defined ones, replaced on every UpdateOBTables
        /// call.
        /// </summary>
        private Dictionary<string, List<OBTableDescription>> _gaTables;
        private Dictionary<string, List<OBTableDescription>> _fgTables;

        /// <summary>
        /// Root-only snapshots taken once in the constructor; each rebuild starts from them, so
        /// user tables deleted from disk drop out on the next UpdateOBTables.
        /// </summary>
        private readonly Dictionary<string, List<OBTableDescription>> _gaRootTables;
        private readonly Dictionary<string, List<OBTableDescription>> _fgRootTables;
        /// <summary>
        /// Filled once by the static constructor and shared by all instances.
        /// </summary>
        private static readonly NamedList<StringParameter> _obSpecificItems;

        /// <summary>
        /// Raises SelectedFetusIndexChanged only when the value actually changes, so setting the
        /// same index twice is silent.
        /// </summary>
        public int SelectedFetusIndex
        {
            get { return _selectedFetusIndex; }
            set
            {
                if (_selectedFetusIndex != value)
                {
                    _selectedFetusIndex = value;
                    OnSelectedFetusIndexChanged();
                }
            }
        }

        private int _totalFetuses;
        /// <summary>
        /// Set only from the exam's FetusNumber, falling back to 1; raises TotalFetusesChanged only
        /// on a real change.
        /// </summary>
        public int TotalFetuses
        {
            get { return _totalFetuses; }
            private set
            {
                if (_totalFetuses != value)
                {
                    _totalFetuses = value;
                    OnTotalFetusesChanged();
                }
            }
        }

        public static INamedList<StringParameter> ObSpecificItems
        {
            get { return _obSpecificItems; }
        }

        /// <summary>
        /// Builds ObSpecificItems in two passes: first every StringParameter from the system
        /// settings whose section is "GATableForSpecificItem", then each key/value of the
        /// "OBTableRedirect" app setting whose key is not already present. A key defined in both
        /// places therefore keeps the settings value. If the settings service is missing, only the
        /// redirect entries are added.
        /// </summary>
        static ObstetricDataProvider()
        {
            _obSpecificItems = new NamedList<StringParameter>();
            var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (settings != null)
            {
                foreach (var item in settings.Parameters)
                {
                    var parameter = item as StringParameter;
                    if (parameter != null && parameter.Meta.Section == "GATableForSpecificItem")
                    {
                        _obSpecificItems.Add(parameter);
                    }
                }
            }

            var dictionaries = ResourceManager.AppSetting("OBTableRedirect");
            foreach (var dict in dictionaries)
            {
                // A settings parameter with the same name blocks the redirect entry, so the
                // redirect only supplies defaults.
                var item = _obSpecificItems.TryGetItem(dict.Key);
                if (item == null)
                {
                    item = new StringParameter(new StringMeta(dict.Key))
                    {
                        Name = dict.Key,
                    };
                    item.Value = dict.Value;

                    _obSpecificItems.Add(item);
                }
            }
        }
    	/// <summary>
    	/// results must not be null; measureServiceImpl is stored without a check and is
    	/// dereferenced in Initialize.
    	/// </summary>
    	internal ObstetricDataProvider(IMeasureService measureServiceImpl, MeasureServiceImpl.MeasuredResults results)
        {
            if (results == null) throw new ArgumentNullException("results");

            _measureServiceImpl = measureServiceImpl;
            _measureResults = results;

            // Root table folder: the PathManager/OBTableFolder value, or the relative default,
            // joined to the application root path.
            var path = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue("PathManager", "OBTableFolder", @"..\etc\OBTables"));
            _gaTables = LoadOBTables(OBTableCategory.GA, path, TablePriorityEnum.Root);
            _fgTables = LoadOBTables(OBTableCategory.FG, path, TablePriorityEnum.Root);
            // Copies of the dictionaries; the List values are still the same instances, which is
            // why UpdateOBTables copies each list before adding to it.
            _gaRootTables = _gaTables.ToDictionary(x => x.Key, x => x.Value);
            _fgRootTables = _fgTables.ToDictionary(x => x.Key, x => x.Value);
            // Merges the user-defined folder into _gaTables and _fgTables straight away, so
            // lookups see user tables from the start.
            UpdateOBTables();

            if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEFW", 1) != 0)
            {
                // EFW tables come only from the root folder; UpdateOBTables never merges user EFW
                // tables.
                _efwTables = LoadOBTables(OBTableCategory.EFW, path, TablePriorityEnum.Root);
            }

            _cachedOBTables = new List<OBTable>();
            // The parser list must be filled before LoadBPSMethods runs, because each BPS file
            // picks its parser from it by name.
            _bpsMethodParsers = new NamedList<IFetalBPSMethodParser> { new SingleWithConditionFetalBPSMethodParser() };
            // BPS method files live in a "BPS" subfolder of the root table folder.
            _bpsMethods = new NamedList<IFetalBPSMethod>(LoadBPSMethods(Path.Combine(path, "BPS")));
        }

        protected virtual void OnTotalFetusesChanged()
        {
            var handler = TotalFetusesChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns a new list holding the author keys of one category at call time; Femur and Head
        /// throw NotSupportedException here, unlike GetTableDescriptions.
        /// </summary>
        public IReadableList<string> GetTableAuthors(OBTableCategory category)
        {
            var authors = new NotificationList<string>();
            switch (category)
            {
                case OBTableCategory.GA:
                    authors.AddRange(_gaTables.Keys);
                    break;
                case OBTableCategory.FG:
                    authors.AddRange(_fgTables.Keys);
                    break;
                case OBTableCategory.EFW:
                    authors.AddRange(_efwTables.Keys);
                    break;
                default:
                    throw new NotSupportedException();
            }

            return authors;
        }

        /// <summary>
        /// Strips one trailing "*" from the author before the lookup, so "ABC*" and "ABC" find the
        /// same tables; an unknown author, Femur or Head gives an empty list.
        /// </summary>
        public IReadableList<OBTableDescription> GetTableDescriptions(OBTableCategory category, string author)
        {
            if (author.EndsWith("*"))
                author = author.Substring(0, author.Length - 1);

            var descriptions = new NotificationList<OBTableDescription>();
            List<OBTableDescription> items;
            switch (category)
            {
                case OBTableCategory.GA:
                    if (_gaTables.TryGetValue(author, out items))
                    {
                        descriptions.AddRange(items);
                    }
                    break;
                case OBTableCategory.FG:
                    if (_fgTables.TryGetValue(author, out items))
                    {
                        descriptions.AddRange(items);
                    }
                    break;
                case OBTableCategory.EFW:
                    if (_efwTables.TryGetValue(author, out items))
                    {
                        descriptions.AddRange(items);
                    }
                    break;
                case OBTableCategory.Femur:
                case OBTableCategory.Head:
                    // no extra femur or head tables are loaded
                    break;
                default:
                    throw new NotSupportedException();
            }

            return descriptions;
        }

        /// <summary>
        /// Stores the exam, subscribes to exam changes and runs the handler once with null
        /// arguments so TotalFetuses and the selection reflect the current exam immediately; only
        /// then does it follow working-application changes.
        /// </summary>
        public void Initialize(IRunningExam runningExam)
        {
            if (runningExam == null) throw new ArgumentNullException("runningExam");

            _runningExam = runningExam;
            _runningExam.CurrentExamChanged += RunningExamOnCurrentExamChanged;
            RunningExamOnCurrentExamChanged(null, null);

            _measureServiceImpl.WorkingAppplicationChanged += OnWorkingAppplicationChanged;
        }

        private void OnWorkingAppplicationChanged(object sender, EventArgs e)
        {
            UpdateSelectedFetusIndex();
        }

        /// <summary>
        /// Resets the selection rather than keeping it: any non-obstetric application gives -1 and
        /// any obstetric one gives 0, the first fetus. A fetus-count change also calls this, so an
        /// earlier selection is lost.
        /// </summary>
        private void UpdateSelectedFetusIndex()
        {
            if (!MeasureApplication.IsOBApplication(_measureServiceImpl.WorkingApplication))
            {
                SelectedFetusIndex = -1;
            }
            else
            {
                SelectedFetusIndex = 0;
            }
        }

        /// <summary>
        /// A null or empty author is always false. For EFW the author needs at least one table and
        /// measureItem must contain the author name as a substring (author "ABC" with item "EFW
        /// ABC" is true). For GA and FG a description's MeasureNomenclature must equal measureItem
        /// exactly; any other category leaves tds null and returns false.
        /// </summary>
        public bool TableExists(OBTableCategory category, string author, string measureItem)
        {
            if (string.IsNullOrEmpty(author))
            {
                return false;
            }
            else
            {
                if (author.EndsWith("*"))
                    author = author.Substring(0, author.Length - 1);

                List<OBTableDescription> tds = null;

                if (category == OBTableCategory.EFW)
                {
                    var get = _efwTables.TryGetValue(author, out tds);

                    if (get && tds.Count > 0 && measureItem.Contains(author))
                    {
                        return true;
                    }
                    return false;
                }
                switch (category)
                {
                    case OBTableCategory.GA:
                        _gaTables.TryGetValue(author, out tds);
                        break;
                    case OBTableCategory.FG:
                        _fgTables.TryGetValue(author, out tds);
                        break;
                }
                if (tds != null && tds.Count > 0)
                {
                    return tds.Any(x => x.MeasureNomenclature == measureItem);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns NotSet for an empty author or for no match. EFW tables are loaded only from the
        /// root folder, so an existing EFW table always reports Root. For GA and FG the matching
        /// description's own priority is returned, which is Root or UserDefined depending on the
        /// folder it was loaded from.
        /// </summary>
        public TablePriorityEnum TablePriority(OBTableCategory category, string author, string measureItem)
        {
            if (author != null && author.EndsWith("*"))
                author = author.Substring(0, author.Length - 1);

            var result = TablePriorityEnum.NotSet;
            if (string.IsNullOrEmpty(author))
            {
                return result;
            }
            List<OBTableDescription> tds = null;

            if (category == OBTableCategory.EFW)
            {
                if (TableExists(category, author, measureItem)) return TablePriorityEnum.Root;
                else
                    return result;
            }

            switch (category)
            {
                case OBTableCategory.GA:
                    _gaTables.TryGetValue(author, out tds);
                    break;
                case OBTableCategory.FG:
                    _fgTables.TryGetValue(author, out tds);
                    break;
            }
            if (tds != null && tds.Count > 0)
            {
                var item = tds.Find(x => x.MeasureNomenclature == measureItem);
                if (item != null) return item.Priority;
            }
            return result;
        }

        /// <summary>
        /// Maps a measurement at a gestational age to a percentile by treating the table row as a
        /// normal distribution. The status is Failed when units differ, conversion fails or the row
        /// has no usable spread, OutOfTableRange when the percentile falls outside the table's
        /// limits (percentile is still set and limitation holds the crossed bound), and Success
        /// otherwise.
        /// </summary>
        public GrowthIndexValueStatus TryLookupPercentileFromTable(OBTable table, float measureValue, Unit measureValueUnit, float gaInDays, out float percentile, out float limitation)
        {
            var result = GrowthIndexValueStatus.Failed;
            percentile = float.NaN;
            limitation = float.NaN;

            // SD tables give the median and standard deviation directly; the SD column must share
            // the measured value's unit so both can be used with the converted measurement.
            if (table.TableType == TableType.SD)
            {
                var baseUnit = table.GetMeasuredValueUnit();

                if (baseUnit == table.GetValuePatternUnit("SD"))
                {
                    float baseValue;
                    if (UnitExtension.TryConvertUnit(measureValue, measureValueUnit, baseUnit, out baseValue))
                    {
                        var tableLine = table.SearchByGrowthAge(gaInDays);
                        // A table without rows gives an empty line, which has no SD.
                        var sdValue = tableLine.Datas.Find(x => x.Description == "SD");
                        if (sdValue == null)
                        {
                            return GrowthIndexValueStatus.Failed;
                        }
                        var median = Convert.ToDouble(tableLine.MeasuredValue);
                        var sd = Convert.ToDouble(sdValue.Value);
                        if (sd == 0)
                        {
                            return GrowthIndexValueStatus.Failed;
                        }
                        result = GrowthIndexValueStatus.OutOfTableRange;
                        // Normal CDF with mean median and standard deviation sd, evaluated at the
                        // measurement. Example: median 50, sd 5, value 60 is z = 2, about 0.977,
                        // above 0.95, so the result is OutOfTableRange with limitation 0.95.
                        percentile = (float)NormalDistribution.CDF(median, sd, baseValue);

                        if (percentile < 0.05)
                        {
                            limitation = 0.05f;
                        }
                        else if (percentile > 0.95)
                        {
                            limitation = 0.95f;
                        }
                        else
                        {
                            result = GrowthIndexValueStatus.Success;
                        }
                    } 
                }
            }
            else if (table.TableType == TableType.Percentage)
            {
                var baseUnit = table.GetMeasuredValueUnit();
                if (baseUnit == table.GetValuePatternUnit("MIN"))
                {
                    float convertedValue;
                    if (UnitExtension.TryConvertUnit(measureValue, measureValueUnit, baseUnit, out convertedValue))
                    {
                        var tableLine = table.SearchByGrowthAge(gaInDays);
                        // The row must hold exactly one more data entry than there are percentile
                        // columns, otherwise the lookup stays Failed.
                        if (tableLine.Datas.Count - 1 == table.TableRange.Count)
                        {
                            var sds = new double[table.TableRange.Count];

                            var median = Convert.ToDouble(tableLine.MeasuredValue);
                            var sdIndex = 0;
                            foreach (var floatValue in tableLine.Datas)
                            {
                                // Entries in another unit are skipped, so sds is filled in row
                                // order from the matching entries only.
                                if (floatValue.Unit == baseUnit)
                                {
                                    // X is the standard normal quantile of the column's
                                    // probability, so (value - median) / X is the standard
                                    // deviation that column implies.
                                    double X = NormalDistribution.InvCDF(0, 1, table.TableRange[sdIndex]);
                                    sds[sdIndex] = (Convert.ToDouble(floatValue.Value) - median) / X;
                                    sdIndex++;
                                }
                            }

                            double downSD;

                            if (sds.Length == 1)
                                downSD = sds[0];
                            else
                            {
                                // The lower spread is the average of the first half of the
                                // estimates; integer division means 3 estimates use only the first
                                // one.
                                downSD = sds.Take((sds.Length / 2)).Average();
                            }
                            if (convertedValue > median)
                            {
                                double upSD = sds.Average();
                                // For values above the median, 2 * mean(all) - mean(lower half)
                                // equals the mean of the upper half when the count is even.
                                // Example: sds 4, 4, 6, 6 give downSD 4, mean 5, result 6.
                                downSD = (2 * upSD) - downSD;
                            }

                            // The first and last TableRange entries bound the allowed percentile;
                            // with a single column the upper bound is 0.5.
                            double minLine = table.TableRange[0];
                            double maxLine;
                            if (table.TableRange.Count == 1)
                                maxLine = .5;
                            else
                            {
                                maxLine = table.TableRange[table.TableRange.Count - 1];
                            }
                            result = GrowthIndexValueStatus.OutOfTableRange;
                            percentile = (float)NormalDistribution.CDF(median, downSD, convertedValue);

                            if (percentile < minLine)
                            {
                                limitation = (float)minLine;
                            }
                            else if (percentile > maxLine)
                            {
                                limitation = (float)maxLine;
                            }
                            else
                            {
                                result = GrowthIndexValueStatus.Success;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts the measurement into the table's unit, interpolates an age, converts it to days
        /// and rounds to whole days. Example: 12.6 weeks is 88.2 days, giving 88; Math.Round uses
        /// round-half-to-even, so 88.5 also gives 88. A null interpolation result means
        /// OutOfTableRange, and a failed conversion leaves Failed.
        /// </summary>
        public GrowthIndexValueStatus TryLookupGestationalAgeFromTable(OBTable table, float measureValue, Unit measureValueUnit, out float growthAge)
        {
            growthAge = float.NaN;
            var result = GrowthIndexValueStatus.Failed;

            float baseValue;
            var baseUnit = table.GetMeasuredValueUnit();
            if (UnitExtension.TryConvertUnit(measureValue, measureValueUnit, baseUnit, out baseValue))
            {
                var calculatedAge = table.GetGrowthAgeByLinearInterpolation(baseValue);
                if (calculatedAge != null)
                {
                    float targetValue;
                    if (UnitExtension.TryConvertUnit(calculatedAge.Value, calculatedAge.Unit, Unit.day, out targetValue))
                    {
                        growthAge = (float)Math.Round(targetValue, 0);
                        result = GrowthIndexValueStatus.Success;
                    }
                }
                else
                {
                    result = GrowthIndexValueStatus.OutOfTableRange;
                }
            }

            return result;
        }

        /// <summary>
        /// Unhooks the previous exam's OBInfo before hooking the new one so only one exam drives
        /// the count, then fakes a "FetusNumber" change so the count and selection refresh even
        /// when the new exam is null.
        /// </summary>
        private void RunningExamOnCurrentExamChanged(object sender, EventArgs e)
        {
            if (_currentExam != null)
            {
                _currentExam.OBInfo.PropertyChanged -= OnObInfoPropertyChanged;
            }

            _currentExam = _runningExam.CurrentExam;
            if (_currentExam != null)
            {
                _currentExam.OBInfo.PropertyChanged += OnObInfoPropertyChanged;
            }

            OnObInfoPropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs("FetusNumber"));
        }

        /// <summary>
        /// Only "FetusNumber" matters; a missing exam or an unset fetus number counts as one fetus,
        /// and the selection is reset afterwards.
        /// </summary>
        private void OnObInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FetusNumber")
            {
                if (_currentExam != null && _currentExam.OBInfo.FetusNumber.HasValue)
                {
                    TotalFetuses = _currentExam.OBInfo.FetusNumber.Value;
                }
                else
                {
                    TotalFetuses = 1;
                }

                UpdateSelectedFetusIndex();
            }
        }

        /// <summary>
        /// Public so callers can reread the user-defined folder after tables are added or removed
        /// there; it rebuilds GA and FG from the root snapshots and leaves EFW untouched.
        /// </summary>
        public void UpdateOBTables()
        {
            _gaTables = UpdateOBTables(OBTableCategory.GA, _gaRootTables);
            _fgTables = UpdateOBTables(OBTableCategory.FG, _fgRootTables);
        }

        private Dictionary<string, List<OBTableDescription>> UpdateOBTables(OBTableCategory category, Dictionary<string, List<OBTableDescription>> rootTablesDict)
        {
            // The lists are copied, so adding user tables to an existing author leaves the root
            // lists as they were loaded.
            var tablesDict = rootTablesDict.ToDictionary(x => x.Key, x => x.Value.ToList());

            //加载userdefined
            var userFoler = Path.Combine(ServiceManager.UserDefinedPath, ResourceManager.GetValue("PathManager", "OBTableFolder", "OBTables"));
            var userTablesDict = LoadOBTables(category, userFoler, TablePriorityEnum.UserDefined);

            foreach (var author in userTablesDict)
            {
                // For an author present in both folders, a user table is added only when no table
                // with the same MeasureNomenclature exists yet, so root tables win and later
                // duplicates in the user list are dropped too.
                if (tablesDict.ContainsKey(author.Key))
                {
                    foreach (var tableDescription in author.Value)
                    {
                        if (!tablesDict[author.Key].Exists(x => x.MeasureNomenclature == tableDescription.MeasureNomenclature))
                            tablesDict[author.Key].Add(tableDescription);
                    }
                }
                else
                {
                    // An author found only in the user folder is added with its list as loaded.
                    tablesDict.Add(author.Key, author.Value);
                }
            }

            return tablesDict;
        }

        /// <summary>
        /// Scans the category subfolder (for example &lt;folder&gt;\GA) recursively for .xml files.
        /// The file name without extension is the author, and the name of the file's own folder
        /// becomes the application string, so a file placed directly in GA gets "GA". Files with
        /// the same name in several subfolders share one author list. A missing folder gives an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<string, List<OBTableDescription>> LoadOBTables(
            OBTableCategory category,
            string OBTablesFolder, TablePriorityEnum priorityEnum)
        {
            var tablesDictionary = new Dictionary<string, List<OBTableDescription>>();
            OBTablesFolder = Path.Combine(OBTablesFolder, category.ToString());
            if (!Directory.Exists(OBTablesFolder)) return tablesDictionary;

            var applicableSceneMode = ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            var files = Directory.EnumerateFiles(OBTablesFolder, @"*.xml", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                var folder = Path.GetDirectoryName(file);
                var applicationStr = Path.GetFileName(folder);
                var author = Path.GetFileNameWithoutExtension(file);
                // The author key is created before the scene mode is checked, so a mode other than
                // 0 or 1 leaves authors with empty lists.
                if (!tablesDictionary.ContainsKey(author))
                {
                    tablesDictionary[author] = new List<OBTableDescription>();
                }

                if (applicableSceneMode == 0)
                {
                    tablesDictionary[author].Add(new OBTableDescription(file, author, applicationStr, category, SpeciesType.Human, priorityEnum));
                }

                else if (applicableSceneMode == 1)
                {
                    var speciesType = SpeciesType.Human;
                    // In mode 1 the species is chosen by matching the author name to a SpeciesMap
                    // value, ignoring case; with no match the table stays Human.
                    foreach (var item in ApplicationInfo.SpeciesMap)
                    {
                        if (author.ToUpper().Equals(item.Value.ToUpper()))
                        {
                            speciesType = item.Key;
                            break;
                        }
                    }
                    tablesDictionary[author].Add(new OBTableDescription(file, author, applicationStr, category, speciesType, priorityEnum));
                }
            }

            return tablesDictionary;
        }

        /// <summary>
        /// Resolves a table for an author, stripping one trailing "*". EFW takes the author's first
        /// description whatever the nomenclature; GA and FG need an exact MeasureNomenclature
        /// match. The table is loaded once and then served from _cachedOBTables. Femur, Head, an
        /// unknown author or no match logs an error and returns null.
        /// </summary>
        public OBTable GetOBTable(OBTableCategory category, string author, string measureNomenclature)
        {
            if (author.EndsWith("*"))
                author = author.Substring(0, author.Length - 1);

            Dictionary<string, List<OBTableDescription>> dictionary = null;

            switch (category)
            {
                case OBTableCategory.EFW:
                    dictionary = _efwTables;
                    break;
                case OBTableCategory.GA:
                    dictionary = _gaTables;
                    break;
                case OBTableCategory.FG:
                    dictionary = _fgTables;
                    break;
            }

            if (dictionary != null)
            {
                OBTableDescription description = null;
                List<OBTableDescription> list;

                var get = dictionary.TryGetValue(author, out list);

                if (get)
                {
                    // Compares the chosen dictionary with _efwTables by reference, so this branch
                    // is taken only for the EFW category.
                    if (dictionary == _efwTables)
                    {
                        description = list.FirstOrDefault();
                    }
                    else
                    {
                        description = list.FirstOrDefault(x => x.MeasureNomenclature == measureNomenclature);
                    }
                }

                if (description != null)
                {
                    foreach (var item in _cachedOBTables)
                    {
                        if (item.Description == description)
                        {
                            return item;
                        }
                    }

                    var result = OBTable.Load(description);
                    _cachedOBTables.Add(result);
                    return result;
                }
            }

            Logger.WriteLineError("OB table {0} for measure item {1} not found.", author, measureNomenclature);

            return null;
        }

        protected virtual void OnSelectedFetusIndexChanged()
        {
            var handler = SelectedFetusIndexChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

    	#region FetalBPS

    	/// <summary>
        /// Fetal BPS
        /// </summary>
        private class FetalBPSPoint : IFetalBPSPoint, ISerializableData, IEquatable<IFetalBPSPoint>, IEquatable<FetalBPSPoint>
        {
            #region ISerializableData.TypeName

            private const string TypeName = "Measure.FetalBPSPoint";

            string ISerializableData.TypeName
            {
                get { return TypeName; }
            }

            #endregion

            #region IFetalBPSPoint Members

            public string ItemName { get; private set; }
            public int Point { get; private set; }
            public string Description { get; private set; }

            #endregion

            public FetalBPSPoint(string itemName, int point, string description)
            {
                Point = point;
                Description = description;
                ItemName = itemName;
            }

            /// <summary>
            /// Used only by ToObject, which fills the properties right after through Initailize.
            /// </summary>
            private FetalBPSPoint()
            {
            }

            #region Equality members
            /// <summary>
            /// Two points are equal when point, item name and description all match; a null
            /// argument is never equal.
            /// </summary>
            public bool Equals(FetalBPSPoint other)
            {
                if ((object)other == null) return false;
                if (ReferenceEquals(this, other)) return true;
                return other.Point == Point && other.ItemName == ItemName && other.Description == Description;
            }


            /// <summary>
            /// Any IFetalBPSPoint that is not a FetalBPSPoint converts to null and compares
            /// unequal.
            /// </summary>
            public bool Equals(IFetalBPSPoint other)
            {
                return Equals(other as FetalBPSPoint);
            }

            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (ReferenceEquals(this, obj)) return true;
                // Requires the exact runtime type, so a derived type never equals this one.
                if (obj.GetType() != typeof(FetalBPSPoint)) return false;
                return Equals((FetalBPSPoint)obj);
            }

            public override int GetHashCode()
            {
                // Combines the same three fields that Equals compares, keeping the hash consistent
                // with equality.
                return ItemName.GetHashCode() ^ Point.GetHashCode() ^ Description.GetHashCode();
            }

            public static bool operator ==(FetalBPSPoint left, FetalBPSPoint right)
            {
                // object.Equals handles null on either side and then calls the overridden Equals.
                return object.Equals(left, right);
            }

            public static bool operator !=(FetalBPSPoint left, FetalBPSPoint right)
            {
                return !object.Equals(left, right);
            }

            public static bool operator ==(IFetalBPSPoint left, FetalBPSPoint right)
            {
                return object.Equals(left, right);
            }

            public static bool operator !=(IFetalBPSPoint left, FetalBPSPoint right)
            {
                return !object.Equals(left, right);
            }

            public static bool operator ==(FetalBPSPoint left, IFetalBPSPoint right)
            {
                return object.Equals(left, right);
            }

            public static bool operator !=(FetalBPSPoint left, IFetalBPSPoint right)
            {
                return !object.Equals(left, right);
            }
            #endregion

            /// <summary>
            /// Returns null for anything that is not a FetalBPSPoint.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
            {
                var bps = obj as FetalBPSPoint;
                if (bps != null)
                {
                    return bps.Serialize(xmlDoc);
                }

                return null;
            }

            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    var bps = new FetalBPSPoint();
                    bps.Initailize(xmlElement, null);
                    return bps;
                }

                return null;
            }

            #region IXmlSerializable Members

            /// <summary>
            /// Writes a "BPSPoint" element whose attributes match what Initailize reads back, so a
            /// point survives a round trip.
            /// </summary>
            public XmlElement Serialize(XmlDocument xmlDoc)
            {
                var element = xmlDoc.CreateElement("BPSPoint");
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));

                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ItemName", ItemName));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Point", Point));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", Description));


                return element;
            }

            /// <summary>
            /// Missing attributes become empty strings and a Point of 0.
            /// </summary>
            public void Initailize(XmlElement xmlElement, object context)
            {
                ItemName = SerializeHelper.ParseAttributeValue(xmlElement, "ItemName", string.Empty);
                Point = SerializeHelper.ParseAttributeValue(xmlElement, "Point", 0);
                Description = SerializeHelper.ParseAttributeValue(xmlElement, "Description", string.Empty);
            }

            #endregion
        }

        /// <summary>
        /// One BPS parameter with the points it can score; Points is writable here so the parser
        /// can fill it, but read-only through the interface.
        /// </summary>
        private class FetalBPSItem : IFetalBPSItem
        {
            private readonly NotificationList<IFetalBPSPoint> _points;

            public string Name { get; private set; }
            public NotificationList<IFetalBPSPoint> Points
            {
                get { return _points; }
            }

            IReadableList<IFetalBPSPoint> IFetalBPSItem.Points
            {
                get { return _points; }
            }

            public string Description { get; private set; }
            public string Observation { get; private set; }

            public FetalBPSItem(string name, string description, string observation)
            {
                Name = name;
                Description = description;
                _points = new NotificationList<IFetalBPSPoint>();
                Observation = observation;
            }
        }

        /// <summary>
        /// A BPS scoring method: the parameters that must all be scored and the result table
        /// selected by the total.
        /// </summary>
        private class FetalBPSMethod : IFetalBPSMethod
        {
            private readonly NamedList<IFetalBPSItem> _parameters;
            private readonly NamedList<IFetalBPSResult> _results;
            private readonly string _additionalCondition;

            public string Author { get; private set; }
            string INamedObject<string>.Name { get { return Author; } }
            public string Description { get; private set; }
            public INamedList<IFetalBPSItem> Parameters
            {
                get { return _parameters; }
            }
            public INamedList<IFetalBPSResult> Results
            {
                get { return _results; }
            }

            public FetalBPSMethod(string author, string description, string condition,
                IEnumerable<IFetalBPSItem> parameters, IEnumerable<IFetalBPSResult> results)
            {
                Author = author;
                Description = description;
                _parameters = new NamedList<IFetalBPSItem>(parameters ?? new List<IFetalBPSItem>());
                _results = new NamedList<IFetalBPSResult>(results ?? new List<IFetalBPSResult>());

                _additionalCondition = condition;
                // A condition that does not name one of the parameters is discarded, so FindResult
                // then uses plain totals only.
                if (!_parameters.ContainsKey(_additionalCondition))
                {
                    _additionalCondition = string.Empty;
                }
            }

            /// <summary>
            /// Sums the first point found for each parameter; if any parameter has no point, or
            /// points is null, the result is null. With a valid condition it first looks up
            /// "sum(condition:point)" and falls back to plain "sum". Example: points 2, 2, 0 with
            /// condition item C at 0 try "4(C:0)" and then "4".
            /// </summary>
            public IFetalBPSResult FindResult(IList<IFetalBPSPoint> points)
            {
                IFetalBPSResult result = null;
                if (points != null)
                {
                    var sum = 0;
                    IFetalBPSPoint conditionBpsPoint = null;
                    foreach (var fetalBpsItem in _parameters)
                    {
                        var findResult = points.FirstOrDefault(x => x != null && x.ItemName == fetalBpsItem.Name);
                        if (findResult != null)
                        {
                            sum += findResult.Point;
                            if (string.Equals(findResult.ItemName, _additionalCondition))
                            {
                                conditionBpsPoint = findResult;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }

                    if (conditionBpsPoint != null)
                    {
                        var keyName = string.Format(CultureInfo.InvariantCulture, "{0}({1}:{2})", sum, _additionalCondition, conditionBpsPoint.Point);
                        result = _results.TryGetItem(keyName);
                    }

                    if (result == null)
                    {
                        var keyName = string.Format(CultureInfo.InvariantCulture, "{0}", sum);
                        result = _results.TryGetItem(keyName);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Parses the "SingleWithCondition" method type; its Name is the key LoadBPSMethods matches
        /// against the MethodType attribute.
        /// </summary>
        private class SingleWithConditionFetalBPSMethodParser : IFetalBPSMethodParser
        {
            public string Name { get; private set; }

            public SingleWithConditionFetalBPSMethodParser()
            {
                Name = "SingleWithCondition";
            }

            /// <summary>
            /// Requires a non-empty Author and both Parameters and Results children, and every
            /// result Value must be at least 0. Any failure is logged and null is returned, so one
            /// bad file does not stop loading.
            /// </summary>
            public IFetalBPSMethod Parse(XmlElement rootElement)
            {
                IFetalBPSMethod result = null;

                try
                {
                    var author = SerializeHelper.ParseAttributeValue(rootElement, "Author", string.Empty);
                    if (string.IsNullOrEmpty(author))
                    {
                        throw new ArgumentNullException("Author");
                    }

                    var description = SerializeHelper.ParseAttributeValue(rootElement, "Description", string.Empty);
                    var condition = SerializeHelper.ParseAttributeValue(rootElement, "Condition", string.Empty);

                    //Parameters
                    var parameterElement = rootElement.SelectSingleNode("Parameters");
                    if (parameterElement == null)
                    {
                        throw new ArgumentNullException("Parameters");
                    }

                    var parameters = new List<IFetalBPSItem>();
                    foreach (var childNode in parameterElement.ChildNodes)
                    {
                        var childElement = childNode as XmlElement;
                        parameters.Add(ParseBPSItem(childElement));
                    }

                    //Results
                    var resultsElement = rootElement.SelectSingleNode("Results");
                    if (resultsElement == null)
                    {
                        throw new ArgumentNullException("Results");
                    }
                    var results = new List<FetalBPSResult>();
                    foreach (var childNode in resultsElement.ChildNodes)
                    {
                        var childElement = childNode as XmlElement;
                        var point = SerializeHelper.ParseAttributeValue(childElement, "Value", -1);
                        if (point < 0)
                        {
                            throw new ArgumentOutOfRangeException("Point");
                        }

                        var desc = SerializeHelper.ParseAttributeValue(childElement, "Description", string.Empty);

                        var conditionPoint = -1;
                        if (!string.IsNullOrEmpty(condition))
                        {
                            // Each result reads an extra attribute named after the condition item,
                            // defaulting to -1 when absent or when there is no condition.
                            conditionPoint = SerializeHelper.ParseAttributeValue(childElement, condition, -1);
                        }

                        results.Add(new FetalBPSResult(point, desc, condition, conditionPoint));
                    }

                    result = new FetalBPSMethod(author, description, condition, parameters, results);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed parse BPS meta .ex: {0}", ex);
                }

                return result;
            }

            /// <summary>
            /// The element name is the item name, the Description defaults to that name, and the
            /// Points child is required; each point Value defaults to 0.
            /// </summary>
            private FetalBPSItem ParseBPSItem(XmlElement parameterNode)
            {
                //Item Name
                var itemName = parameterNode.Name;

                //Description
                var description = SerializeHelper.ParseAttributeValue(parameterNode, "Description", itemName);

                //Observation
                var observation = SerializeHelper.ParseAttributeValue(parameterNode, "Observation", string.Empty);
                var timevalue = SerializeHelper.ParseAttributeValue(parameterNode, "ObservationTime", 0);
                var timeunit = SerializeHelper.ParseAttributeValue(parameterNode, "TimeUnit", "min");

                // The time is appended with no separator, only when positive: Observation "" with
                // time 30 and the default unit gives "30 min".
                if (timevalue > 0 && !string.IsNullOrEmpty(timeunit))
                {
                    observation += string.Format("{0} {1}", timevalue, timeunit);
                }

                var fetalBpsItem = new FetalBPSItem(itemName, description, observation);

                //Points
                var pointsNode = parameterNode.SelectSingleNode("Points");
                if (pointsNode == null)
                {
                    throw new ArgumentNullException("Points");
                }

                foreach (var childNode in pointsNode.ChildNodes)
                {
                    var childElement = childNode as XmlElement;
                    var point = SerializeHelper.ParseAttributeValue(childElement, "Value", 0);
                    var desc = SerializeHelper.ParseAttributeValue(childElement, "Description", string.Empty);

                    var fetalBpsPoint = new FetalBPSPoint(itemName, point, desc);
                    fetalBpsItem.Points.Add(fetalBpsPoint);
                }

                return fetalBpsItem;
            }
        }

        private interface IFetalBPSMethodParser : INamedObject<string>
        {
            IFetalBPSMethod Parse(XmlElement rootElement);
        }

        private readonly NamedList<IFetalBPSMethod> _bpsMethods;
        public INamedList<IFetalBPSMethod> BPSMethods
        {
            get { return _bpsMethods; }
        }

        /// <summary>
        /// The setter notifies only on a real change.
        /// </summary>
        private IFetalBPSMethod _currentMethod;
        public IFetalBPSMethod CurrentMethod
        {
            get { return _currentMethod; }
            private set
            {
                if (_currentMethod != value)
                {
                    _currentMethod = value;
                    OnCurrentMethodChanged();
                }
            }
        }

        private void OnCurrentMethodChanged()
        {
        }

        private readonly NamedList<IFetalBPSMethodParser> _bpsMethodParsers;
        /// <summary>
        /// Loads every .xml file under the folder; the root element must be "BPS", and MethodType,
        /// defaulting to "SingleWithCondition", picks the parser. Unknown method types and files
        /// the parser rejects are skipped, and a file that fails to load is logged without stopping
        /// the loop. A missing folder gives an empty list.
        /// </summary>
        private IEnumerable<IFetalBPSMethod> LoadBPSMethods(string bpsFolder)
        {
            var result = new NamedList<IFetalBPSMethod>();

            if (!string.IsNullOrEmpty(bpsFolder) && Directory.Exists(bpsFolder))
            {
                var files = Directory.EnumerateFiles(bpsFolder, "*.xml", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    try
                    {
                        var doc = new XmlDocument();
                        // With no XmlResolver, external resources referenced by the file are not
                        // fetched while loading.
                        doc.XmlResolver = null;
                        doc.Load(file);

                        var rootNode = doc.SelectSingleNode("BPS") as XmlElement;
                        if (rootNode == null)
                        {
                            throw new InvalidOperationException("Invalid BPS table file.");
                        }

                        var method = SerializeHelper.ParseAttributeValue(rootNode, "MethodType", "SingleWithCondition");
                        var parser = _bpsMethodParsers.TryGetItem(method);
                        if (parser != null)
                        {
                            var bpsMethod = parser.Parse(rootNode);
                            if (bpsMethod != null)
                            {
                                result.Add(bpsMethod);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Logger.WriteLineError("Failed load BPS meta from file: {0}", ex.Message, file);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The static hooks expose the private nested types' XML conversion to callers outside this
        /// class; the point hooks forward to FetalBPSPoint.
        /// </summary>
        public static XmlElement BPSPointToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return FetalBPSPoint.ToXml(obj, xmlDoc);
        }

        public static ISerializableData ToBPSPoint(object context, XmlElement xmlElement)
        {
            return FetalBPSPoint.ToObject(context, xmlElement);
        }

        /// <summary>
        /// Forward to FetalBPSResult in the same way for BPS results.
        /// </summary>
        public static XmlElement BPSResultToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return FetalBPSResult.ToXml(obj, xmlDoc);
        }

        public static ISerializableData ToBPSResult(object context, XmlElement xmlElement)
        {
            return FetalBPSResult.ToObject(context, xmlElement);
        }

        #endregion
    }
}
