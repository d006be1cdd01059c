/*
 * Computes gestational age (GA) and estimated due date (EDD) values from the calculator's primary
 * output, using a table named in settings or by the working species. UpdateEnabled decides whether
 * the processor is active: GA or EDD display must be on, and the chosen table must exist for the
 * measurement in the GA or FG category. It also writes the table name as a description postfix.
 * While registered, it reruns that check on relevant setting changes. OnExecute attaches a
 * FetalGrowthIndex to the measured value and returns GA and EDD entries for the calculator to
 * store in the feature.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    /// <summary>
    /// 胎龄胎儿生长指数值处理器(基于于 胎龄表）
    /// </summary>
    class GAEDDProcessorByGATable : CalculatorProcessorBase
    {
        public const String ID = "GAEDD";

        private readonly IMeasureService _measureService;
        /// <summary>
        /// Chosen once in the constructor: the human variant reads a per-measurement table name
        /// from settings, the vet variant uses the working application's species description.
        /// </summary>
        private Func<IMeasurementSettings, string, string> _parseTabelName;

        /// <summary>
        /// 当胎龄胎儿生长指数启用时才需要将结果处理器绑定到计算器的结果项。
        /// 这里是绑定处理器
        /// </summary>
        /// <param name="isRegister"></param>
        protected override void OnRegister(bool isRegister)
        {
            if (isRegister)
            {
                // Subscribing also refreshes IsEnable and the descriptions, so changes made while
                // unregistered are picked up.
                _measureService.Settings.SettingChanged += OnMeasureSettingChanged;
                UpdateEnabled();
            }
            else
            {
                _measureService.Settings.SettingChanged -= OnMeasureSettingChanged;
            }
        }

        public bool IsEnable { get; private set; }

        void OnMeasureSettingChanged(object sender, NotifyEventArgs<string> e)
        {
            // Reacts to the GA or EDD display switches and to the setting keyed by this
            // measurement's name, which the human variant reads as the table name.
            if (e.Instance == "ShowGA" || e.Instance == "ShowEDD" || e.Instance == GetMeasureItemName())
            {
                UpdateEnabled();
            }
        }

        protected void UpdateEnabled()
        {
            var showGA = _measureService.Settings.ShowGA;
            var showEDD = _measureService.Settings.ShowEDD;
            var measureName = GetMeasureItemName();
            var table = GetSelectedTableName(_measureService.Settings, measureName);
            // A table in the FG category counts when none exists in the GA category.
            var table1 = this._measureService.ObstetricDataProvider.TableExists(OBTableCategory.GA, table, measureName);
            if (!table1)
            {
                table1 = this._measureService.ObstetricDataProvider.TableExists(OBTableCategory.FG, table,
                    measureName);
            }
            IsEnable = (showGA || showEDD) && table1;
            // The calculator's item must be a MeasureItem, and its PrimaryOutput must already be
            // set, because the refreshed texts are pushed to it.
            var measureItem = (MeasureItem)this.Calculator.RefItem;
            var multiMethodItem = measureItem.Parent as MultiMethodItem;
            if (multiMethodItem != null)
            {
                // With a MultiMethodItem parent, the postfix is written on the parent and the
                // parent's texts are copied to the primary output. This matches how the
                // calculator's PrimaryOutput setter chooses texts.
                UpdateItemAdditionalDescription(multiMethodItem, table);
                this.Calculator.PrimaryOutput.UpdateDescription(
                    multiMethodItem.Description,
                    multiMethodItem.DescriptionPostfix,
                    multiMethodItem.BriefAnnotation);
            }
            else
            {
                UpdateItemAdditionalDescription(measureItem, table);
                this.Calculator.PrimaryOutput.UpdateDescription(
                    measureItem.Description,
                    measureItem.DescriptionPostfix,
                    measureItem.BriefAnnotation);
            }
        }

        private void UpdateItemAdditionalDescription(MeasureItem item, string table)
        {
            if (IsEnable)
            {
                int index = table.IndexOf('.');
                // The postfix is the table name up to its first dot. For example, "abc.def"
                // becomes "abc". A name with no dot, or one that starts with a dot, is kept whole
                // because the index must be above 0.
                item.DescriptionPostfix = index > 0 ? table.Substring(0, index) : table;
            }
            else
            {
                item.DescriptionPostfix = string.Empty;
            }
        }

        private GAEDDProcessorByGATable(CalculatorProcessorMeta meta, ICalculator calculator)
            : base(meta, calculator)
        {
            _measureService = ServiceManager.Instance.GetService<IMeasureService>();

            // An ApplicableSceneMode of 0, which is also the fallback, keeps the human table
            // lookup. Any other value switches to the species-based lookup.
            int mode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            _parseTabelName = GetSelectedTableNameForHuman;
            if(mode != 0)
            {
                _parseTabelName = GetSelectedTableNameForVet;
            }
        }

        internal static GAEDDProcessorByGATable CreateProcessor(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            // Returns null unless the meta is named GAEDD and both arguments are given. A created
            // processor runs UpdateEnabled at once, so IsEnable is valid before any Register call.
            if (meta != null && calculator != null && String.Equals(meta.Name, ID))
            {
                var processor = new GAEDDProcessorByGATable(meta, calculator);
                processor.UpdateEnabled();
                return processor;
            }

            return null;
        }

        protected string GetMeasureItemName()
        {
            // The measurement name used for table lookups and setting keys is the description of
            // the referenced output.
            return this.RefItem.Description;
        }

        private string GetSelectedTableNameForHuman(IMeasurementSettings settings, string measureItem)
        {
            var tableName = settings.Parameters.TryGetItem(measureItem) as StringParameter;
            if (tableName != null)
            {
                return tableName.Value;
            }
            return string.Empty;
        }

        private string GetSelectedTableNameForVet(IMeasurementSettings settings, string measureItem)
        {
            if (this._measureService.WorkingApplication != null)
            {
                return this._measureService.WorkingApplication.SpeciesDescription;
            }
            return string.Empty;
        }

        protected string GetSelectedTableName(IMeasurementSettings settings, string measureItem)
        {
            if (_parseTabelName != null)
            {
                return _parseTabelName(settings, measureItem);
            }
            return string.Empty;
        }

        protected override IReadableDictionary<ValueBase> OnExecute(IMeasuredFeature feature)
        {
            // Both keys are always present in the result, with null when nothing is computed.
            NotifyDictionary<ValueBase> values = new NotifyDictionary<ValueBase>();
            values.Add("GA", null);
            values.Add("EDD", null);

            ValueBase value;
            // Values are produced only when the processor is enabled and its referenced output is
            // currently the calculator's primary output. The feature must also hold a non-null
            // value under that output's name.
            if (IsEnable && feature != null && this.Calculator.PrimaryOutput == RefItem && feature.Values.TryGetValue(RefItem.Name, out value) && value != null)
            {
                var pvalue = value as FloatValue;
                if (pvalue != null)
                {
                    var measureName = GetMeasureItemName();
                    var table = GetSelectedTableName(_measureService.Settings, measureName);
                    var curExam = _measureService.GetScanNode();
                    // Without a current scan node, any growth index already attached to the value
                    // is removed and GA and EDD stay null.
                    if (curExam != null)
                    {
                        int index = table.IndexOf('.');
                        pvalue.AdditinalDescription = index > 0 ? table.Substring(0, index) : table;
                        var indexGA = new FetalGrowthIndex(OBTableCategory.GA, pvalue, measureName, table, table, curExam.ExamDate, curExam.GestationalAge);
                        pvalue.FetalGrowthIndex = indexGA;

                        // GA is reported in days and converted for display to the configured GA
                        // unit. It is skipped when the growth age lookup failed.
                        if (_measureService.Settings.ShowGA && indexGA.GrowthAge.Status != GrowthIndexValueStatus.Failed)
                        {
                            values["GA"] = new FloatValue("GA")
                            {
                                Description = "GA",
                                Unit = Unit.day,
                                TargetUnit = _measureService.Settings.GAUnit,
                                Value = indexGA.GrowthAge.Days,
                                WorksheetAffinity = false,
                            };
                        }
                        if (_measureService.Settings.ShowEDD && indexGA.EstimateDueDate != null)
                        {
                            // The due date is stored as DateTime ticks, with Tick as both source
                            // and target unit.
                            values["EDD"] = new FloatValue("EDD")
                            {
                                Description = "EDD",
                                Value = indexGA.EstimateDueDate.Value.Ticks,
                                Unit = Unit.Tick,
                                TargetUnit = Unit.Tick,
                                WorksheetAffinity = false,
                            };
                        }
                    }
                    else
                    {
                        pvalue.FetalGrowthIndex = null;
                    }
                }
            }
            return values;
        }
    }
}
