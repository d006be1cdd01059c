/*
 * Looks up measurement values recorded earlier in the results of the selected fetus. A result
 * folder is found by building its node name from the measure item's application, worksheet mode
 * name and folder name. Execute copies the value of a referenced measure item from that folder
 * into a calculator output key. The static helpers gather named float values by walking backward
 * from a feature. They also choose a heart rate from an earlier HR measurement, a visible ECG
 * trace or a Doppler auto-measure, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal class ValueReferenceProcessor : Alsaren.Infrastructure.Collections.INamedObject<string>, ICalculatorProcessor
    {
        public const string Id = "ValueReferenceProcessor";

        private readonly ICalculator _calculator;

        private readonly INamedList<FetusNode> _measureResults;

        private readonly IObstetricDataProvider _obstetricDataProvider;

        private readonly string _measureItemName;

        private readonly OutputItem _targetOutputItem;

        public string Name
        {
            get;
            private set;
        }

        public ValueReferenceProcessor(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            if (meta == null) throw new ArgumentNullException("meta");
            if (calculator == null) throw new ArgumentNullException("calculator");

            Name = meta.Name;
            _calculator = calculator;
            // The target output defaults to the calculator output named like the referenced item.
            // A non-empty target id argument replaces it, even with null when no output has that
            // id.
            _measureItemName = meta.Args.GetItem(MeasureParam.ReferenceMeasureItemKey).Value;
            _targetOutputItem = _calculator.AvailableOutputs.TryGetItem(_measureItemName);

            MeasureParam targetOutputIdParam = meta.Args.TryGetItem(MeasureParam.ReferenceTargetOutputIdKey);
            if (targetOutputIdParam != null && !string.IsNullOrEmpty(targetOutputIdParam.Value))
            {
                _targetOutputItem = _calculator.AvailableOutputs.TryGetItem(targetOutputIdParam.Value);
            }

            var service = ServiceManager.Instance.GetService<IMeasureService>();
            _measureResults = service.Results;
            _obstetricDataProvider = service.ObstetricDataProvider;
        }

        internal static IEnumerable<FloatValue> FindReferenceValues(FolderNode folder, IMeasuredFeature feature, IReadableList<string> itemNames)
        {
            var output = new List<FloatValue>();
            // Names are copied so each can be removed once matched; the caller's list stays
            // untouched and every name yields at most one value.
            var names = itemNames.ToList();
            FilterFeatureValue(feature, names, output);
            if (folder != null && names.Count > 0)
            {
                var currentFeatureIndex = folder.IndexOf(feature);
                if (currentFeatureIndex == -1)
                {
                    // When the feature is not in the folder, the search starts from the last
                    // entry.
                    currentFeatureIndex = folder.Count;
                }
                // Walking backward takes the nearest earlier match. With names A and B and a
                // folder A1, B1, A2, current, the loop returns A2 and then B1 and stops.
                for (var index = currentFeatureIndex - 1; index >= 0; index--)
                {
                    FilterFeatureValue(folder[index], names, output);
                    if (names.Count == 0) break;
                }
            }
            return output;
        }

        private static void FilterFeatureValue(IMeasuredFeature feature, List<string> names, List<FloatValue> results)
        {
            if (feature != null)
            {
                var recordValue = feature.Value as FloatValue;
                // Only float values count; a matching name with another value type is skipped and
                // remains searchable.
                if (recordValue != null)
                {
                    var index = names.IndexOf(feature.Name);
                    if (index != -1)
                    {
                        names.RemoveAt(index);
                        var resultValue = new FloatValue(feature.Name)
                                          {
                                              Value = recordValue.Value,
                                              Unit = recordValue.Unit
                                          };
                        results.Add(resultValue);
                    }
                }
            }
        }

        internal static FolderNode FindMeasureItemFolder(IEnumerable<FetusNode> results, int fetusIndex, IMeasureItem item)
        {
            FolderNode currentFolder = null;
            // Returns null when no fetus has the given index or the fetus has no node with the
            // formatted name. A node that is found must be a FolderNode, or the cast throws.
            FetusNode currentFetus = results.FirstOrDefault(x => x.FetusIndex == fetusIndex);
            if (currentFetus != null)
            {
                MeasureFolder measureFolder = item.Root.Folder;
                string appId = measureFolder.Mode.Application.Id;
                string modeName = MeasureModeTypes.GetModeNameForWorkSheet(measureFolder.Mode);
                string folderName = measureFolder.Name;
                string folderNodeName = FolderNode.FormateName(appId, modeName, folderName);
                currentFolder = (FolderNode)currentFetus.TryGetItem(folderNodeName);
            }
            return currentFolder;
        }

        public IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature)
        {
            var calculatedValues = new NotifyDictionary<ValueBase>();
            // Values are stored under the target output's name when one exists, otherwise under
            // the referenced item's name.
            string outputKey = _measureItemName;

            if (_targetOutputItem != null)
            {
                outputKey = _targetOutputItem.Name;
            }

            // Prevent reentry: changes to value may trigger the execution of Execute recursively
            if (feature != null && feature.Values.ContainsKey(outputKey))
            {
                //do nothing
            }
            else
            {
                FolderNode measureItemFolder = FindMeasureItemFolder(_measureResults, _obstetricDataProvider.SelectedFetusIndex, _calculator.RefItem);
                if (measureItemFolder != null)
                {
                    foreach (IMeasuredFeature obj in measureItemFolder)
                    {
                        // Each match overwrites the previous one, so the last matching entry at or
                        // before the current feature wins. If the feature is not in the folder,
                        // the whole folder is scanned.
                        if (obj.Name == _measureItemName)
                        {
                            calculatedValues[outputKey] = obj.Value.Clone();
                            if (_targetOutputItem != null)
                            {
                                // The copied value takes its descriptions from the target output
                                // rather than from the source entry.
                                calculatedValues[outputKey].Description = _targetOutputItem.Description;
                                calculatedValues[outputKey].AdditinalDescription = _targetOutputItem.AdditionalDescription;
                            }
                        }

                        //先取前面的
                        if (obj == feature)
                        {
                            break;
                        }
                    }
                }
            }
            // The dictionary is empty on reentry, when no folder is found, or when no entry
            // matches.
            return calculatedValues;
        }

        public void Register(bool isRegister)
        {
        }

        internal static FloatValue FindHeartRateValue(IMeasureItem item, IVisualArea visualArea)
        {
            FloatValue previousCaledFeature = null;
            FloatValue dopplerAutomeasureFeature = null;
            FloatValue ecgRate = null;
            // Without the service or an item, only the ECG source can give a value.
            IMeasureService service = ServiceManager.Instance.GetService<IMeasureService>();
            if (service != null && item != null)
            {
                FolderNode measureItemFolder = ValueReferenceProcessor.FindMeasureItemFolder(service.Results, service.ObstetricDataProvider.SelectedFetusIndex, item);
                if (measureItemFolder != null)
                {
                    // Entries are scanned newest first, stopping at the newest HR-type
                    // measurement. The Doppler value is taken from the newest Doppler trace that
                    // has an HR auto-measure.
                    for (var index = measureItemFolder.Count - 1; index >= 0; index--)
                    {
                        IMeasuredFeature measuredFeature = measureItemFolder[index];
                        if (measuredFeature != null)
                        {
                            var dopplerTraceFeature = measuredFeature as DopplerTraceFeature;
                            if (dopplerTraceFeature != null)
                            {
                                if (dopplerAutomeasureFeature == null)
                                {
                                    dopplerAutomeasureFeature = dopplerTraceFeature.AutoMeasureValues.TryGetItem("HR");
                                }
                            }
                            else if (measuredFeature.Creator != null && measuredFeature.Creator.BaseType == MeasureTypes.Hr)
                            {
                                // If this HR entry's value is not a FloatValue, the value stays
                                // null and the later fallbacks apply.
                                previousCaledFeature = measuredFeature.Value as FloatValue;
                                break;
                            }
                        }
                    }
                }
            }
            if (visualArea != null && visualArea.Mode != null)
            {
                IVisualArea ecgArea = visualArea.Mode.Visual.VisualAreas.FirstOrDefault(x => x.VisualAreaType == VisualAreaTypeEnum.ECGTraceArea);
                if (ecgArea != null && ecgArea.IsVisible)
                {
                    var ecgTraceAdorner = ecgArea.Accessories.FirstOrDefault(x => x is IECGTraceAdorner) as IECGTraceAdorner;
                    // The ECG rate counts only when the ECG area and its adorner are both visible
                    // and the rate is positive.
                    if (ecgTraceAdorner != null && ecgTraceAdorner.IsVisible && ecgTraceAdorner.HeartRate > 0)
                    {
                        ecgRate = new FloatValue("HR")
                                  {
                                      Value = (float)ecgTraceAdorner.HeartRate,
                                      Unit = Unit.HR
                                  };
                    }
                }
            }

            // Priority is an earlier HR measurement, then ECG, then Doppler. Folder entries of a
            // Doppler trace with HR 140 followed by an HR item of 150 return 150, while a folder
            // with neither and an ECG rate of 120 returns 120.
            if (previousCaledFeature != null)
            {
                return previousCaledFeature;
            }
            else if (ecgRate != null)
            {
                return ecgRate;
            }
            else
            {
                return dopplerAutomeasureFeature;
            }
        }
    }
}
