/*
 * Builds two IMT trend views, left and right. Each view has normal maximum and minimum reference
 * curves by age, read from app settings, and the current patient's measured IMT values plotted
 * against age at each exam. The constructor sets translated labels and creates the measured
 * collections, which are exposed through read-only wrappers. It parses the five settings lists
 * into (age, thickness) point arrays when all five lists have the same length, then calls Reload.
 * Reload clears and refills the measured collections. It walks each exam's scan tree and collects
 * averaged IMT rows through FindValue into a dictionary that is emptied after each exam, then adds
 * one mean point per measurement name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.SpecificImpl;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.OBGraphs;
using Alsaren.Modules.MeasureModule.WorkSheets;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.Measurement.WorkSheets
{
    public class ImtWindowVm : ModalUiViewModel
    {
        string _xUnit;
        /// <summary>
        /// These are the writable collections behind the read-only properties. Clearing or adding
        /// here shows through the wrappers.
        /// </summary>
        readonly ObservableCollection<CurvePointData> _currentLeftMeasuredValues;
        readonly ObservableCollection<CurvePointData> _currentRightMeasuredValues;
        /// <summary>
        /// Max data for IMT(L).
        /// </summary>
        public Point[] LeftTableMaxData { get; private set; }

        /// <summary>
        ///  Min data for IMT(L).
        /// </summary>
        public Point[] LeftTableMinData { get; private set; }

        /// <summary>
        /// Max data for IMT(R).
        /// </summary>
        public Point[] RightTableMaxData { get; private set; }
        /// <summary>
        ///  Min data for IMT(R).
        /// </summary>
        public Point[] RightTableMinData { get; private set; }

        /// <summary>
        /// X axis label.
        /// </summary>
        public string XUnit
        {
            get
            {
                return _xUnit;
            }
            set
            {
                if (_xUnit != value)
                {
                    _xUnit = value;
                    RaisePropertyChanged(() => XUnit);
                }
            }
        }

        public ReadOnlyObservableCollection<CurvePointData> CurrentLeftMeasuredValues { get; private set; }
        public ReadOnlyObservableCollection<CurvePointData> CurrentRightMeasuredValues { get; private set; }

        public string YUnitDescription { get; private set; }

        public string TitleLeft { get; private set; }

        public string TitleRight { get; private set; }

        public ImtWindowVm()
        {
            TitleLeft = "LeftImtWindowVm".Translate();
            TitleRight = "RightImtWindowVm".Translate();
            XUnit = "Age".Translate();
            Cancel.Description = "Exit".Translate();
            YUnitDescription = "Thickness".Translate();
            _currentLeftMeasuredValues = new ObservableCollection<CurvePointData>();
            _currentRightMeasuredValues = new ObservableCollection<CurvePointData>();
            CurrentLeftMeasuredValues = _currentLeftMeasuredValues.AsReadOnly();
            CurrentRightMeasuredValues = _currentRightMeasuredValues.AsReadOnly();
            // Each setting has a default list. The keys are used exactly as written, including
            // their spaces.
            var ageEnumStr = ResourceManager.AppSettings("ImtTrend", "Age", "[\"25\" \"35\" \"45\" \"55\" \"65\" \"75\"]");
            var tableLeftMax = ResourceManager.AppSettings("ImtTrend", " Max Normal IMT(L)", "[\"0.612\" \"0.716\" \"0.741\" \"0.752\" \"0.786\" \"0.807\"]");
            var tableLeftMin = ResourceManager.AppSettings("ImtTrend", " Min Normal IMT(L)", "[\"0.582\" \"0.691\" \"0.719\" \"0.724\" \"0.759\" \"0.779\"]");
            var tableRightMax = ResourceManager.AppSettings("ImtTrend", "Max Normal IMT( R)", "[\"0.611\" \"0.717\" \"0.743\" \"0.751\" \"0.786\" \"0.816\"]");
            var tableRightMin = ResourceManager.AppSettings("ImtTrend", "Min Normal IMT( R)", "[\"0.584\" \"0.692\" \"0.722\" \"0.722\" \"0.760\" \"0.788\"]");
            // A string that does not produce an EnumMeta gives null here, and the tables are then
            // skipped.
            var ageMeta = ParamMetaSection.CreateMeta(ageEnumStr) as EnumMeta;
            var tableLeftMaxMeta = ParamMetaSection.CreateMeta(tableLeftMax) as EnumMeta;
            var tableLeftMinMeta = ParamMetaSection.CreateMeta(tableLeftMin) as EnumMeta;
            var tableRightMaxMeta = ParamMetaSection.CreateMeta(tableRightMax) as EnumMeta;
            var tableRightMinMeta = ParamMetaSection.CreateMeta(tableRightMin) as EnumMeta;
            // If any meta is null or the lengths differ, all four table arrays stay null.
            if (ageMeta != null && tableLeftMaxMeta != null && tableLeftMinMeta != null && tableRightMaxMeta != null && tableRightMinMeta != null)
            {
                // The chained comparisons make all five lengths equal. With the defaults each list
                // has six entries, so each array holds six points.
                if (ageMeta.Values.Length == tableLeftMaxMeta.Values.Length && tableLeftMaxMeta.Values.Length == tableLeftMinMeta.Values.Length
                    && tableLeftMinMeta.Values.Length == tableRightMaxMeta.Values.Length && tableRightMinMeta.Values.Length == tableRightMaxMeta.Values.Length)
                {
                    LeftTableMaxData = new Point[tableLeftMaxMeta.Values.Length];
                    LeftTableMinData = new Point[tableLeftMaxMeta.Values.Length];
                    RightTableMaxData = new Point[tableLeftMaxMeta.Values.Length];
                    RightTableMinData = new Point[tableLeftMaxMeta.Values.Length];
                    for (int i = 0; i < tableLeftMaxMeta.Values.Length; i++)
                    {
                        // double.Parse uses the invariant culture and throws on a value it cannot
                        // read, so the settings values must be plain dot-decimal numbers.
                        var age = double.Parse(ageMeta.Values[i], CultureInfo.InvariantCulture);
                        // With the defaults, the first pass gives LeftTableMaxData[0] = (25,
                        // 0.612) and RightTableMinData[0] = (25, 0.584).
                        LeftTableMaxData[i] = new Point(age, double.Parse(tableLeftMaxMeta.Values[i], CultureInfo.InvariantCulture));
                        LeftTableMinData[i] = new Point(age, double.Parse(tableLeftMinMeta.Values[i], CultureInfo.InvariantCulture));
                        RightTableMaxData[i] = new Point(age, double.Parse(tableRightMaxMeta.Values[i], CultureInfo.InvariantCulture));
                        RightTableMinData[i] = new Point(age, double.Parse(tableRightMinMeta.Values[i], CultureInfo.InvariantCulture));
                    }
                }
            }
            Reload();
        }

        public void Reload()
        {
            // The collections are cleared first, so the early returns for a missing patient or
            // birthday leave them empty rather than stale.
            _currentLeftMeasuredValues.Clear();
            _currentRightMeasuredValues.Clear();
            var patient = ServiceManager.Instance.GetService<IRunningExam>().CurrentPatient;
            if (patient == null)
                return;
            if (!patient.BirthDay.HasValue)
                return;
            var needRightList = new List<string>
            {
                "Ant.CCA IMT R",
                "Post.CCA IMT R",
                "CCA IMT R"
            };
            var needLeftList = new List<string>
            {
                "Ant.CCA IMT L",
                "Post.CCA IMT L",
                "CCA IMT L"
            };
            // Each name maps to its 1-based list position, and left and right counterparts share
            // it. For example, "Post.CCA IMT L" and "Post.CCA IMT R" both map to 2. The number is
            // passed to each CurvePointData.
            var indexDic = new Dictionary<string, int>();
            for (int i = 0; i < needRightList.Count; i++)
            {
                indexDic[needRightList[i]] = i + 1;
                indexDic[needLeftList[i]] = i + 1;
            }
            var needList = new List<string>(needRightList);
            needList.AddRange(needLeftList);
            // This dictionary collects values for one exam at a time and is cleared at the end of
            // each exam.
            var dic = new Dictionary<string, List<float>>();
            foreach (var item in patient.ExamInfos)
            {
                // Age is taken at the exam date, and only ages from 0 to 129 are used.
                var age = PersonBase.CalculateAge(patient.BirthDay.Value, item.ExamDate);
                if (age < 0 || age >= 130)
                    continue;
                foreach (var node in item.ScanNodes)
                {
                    // Nodes that are not ScanNode are skipped. Feature nodes are reached through
                    // scan node, then fetus node, then folder node.
                    var scanNode = node as ScanNode;
                    if (scanNode == null)
                        continue;
                    foreach (var fetusNode in scanNode)
                    {
                        foreach (var folderNode in fetusNode)
                        {
                            foreach (var featureNode in folderNode.FeatureNodes)
                            {
                                FindValue(needList, featureNode, dic);
                            }
                        }
                    }
                }
                // Each name with values becomes one point at the mean of that exam's values. For
                // example, 0.6 and 0.7 for "CCA IMT L" give (age, 0.65, 3, "CCA IMT L") in the
                // left collection. Each name is in only one list, so it goes to one side only.
                foreach (var it in dic)
                {
                    var datas = it.Value;
                    if (datas == null || datas.Count <= 0)
                    {
                        continue;
                    }
                    if (needLeftList.Contains(it.Key))
                    {
                        _currentLeftMeasuredValues.Add(new CurvePointData(age, datas.Sum() / datas.Count, indexDic[it.Key], it.Key));
                    }
                    if (needRightList.Contains(it.Key))
                    {
                        _currentRightMeasuredValues.Add(new CurvePointData(age, datas.Sum() / datas.Count, indexDic[it.Key], it.Key));
                    }
                }
                // Clearing here keeps one exam's values out of the next exam's means.
                dic.Clear();
            }
        }

        /// <summary>
        /// For each wanted name equal to the feature's name, reads the row named by that name plus
        /// the "Method" setting, for example "CCA IMT L,Average". It then converts the FloatValue
        /// result to millimetres and appends it to that name's list.
        /// </summary>
        void FindValue(List<string> needs, FeatureNode featureNode, Dictionary<string, List<float>> dic)
        {
            //only find average
            foreach (var need in needs)
            {
                // The comparison is exact and case-sensitive.
                if (string.Equals(need, featureNode.Name))
                {
                    var valueRow = featureNode.Rows.TryGetItem(need + ResourceManager.AppSettings("ImtTrend", "Method", ",Average")) as ValueRow;
                    if (valueRow == null)
                        continue;
                    var mmResult = valueRow.Result as FloatValue;
                    if (mmResult == null)
                        continue;
                    float convertValue;
                    // A value whose unit cannot be converted to mm is skipped.
                    if (!mmResult.Value.TryConvertUnit(mmResult.Unit, Unit.mm, out convertValue))
                        continue;
                    // Only values strictly between 0.5 and 0.9 mm are kept, so 0.5 or 0.95 is
                    // dropped.
                    if (!(convertValue > 0.5 && convertValue < 0.9))
                    {
                        continue;
                    }
                    if (dic.ContainsKey(need))
                    {
                        dic[need].Add(convertValue);
                    }
                    else
                    {
                        dic[need] = new List<float> { convertValue };
                    }
                }
            }
        }
    }
}
