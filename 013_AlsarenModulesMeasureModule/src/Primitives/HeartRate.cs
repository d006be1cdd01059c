/*
 * Computes heart rate from one measured time span and a selectable number of heart cycles. The
 * item builds its Time line from the meta and creates an array parameter for the cycle count; when
 * the meta lacks a choice list or a default, it falls back to built-in values. A change to the
 * cycle count recalculates this item and then its parent. The calculator writes HR and also
 * reports the cycle count as an output.
 */
using System;
using System.CodeDom;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class HeartRate : ProtocolItem
    {
        /// <summary>
        /// Parameter;
        /// </summary>
        internal static readonly string TimeKey = "Time";
        /// <summary>
        /// Names the meta argument for the default cycle count, the parameter itself, and the
        /// output that reports it; HeartCycleMetaKey names the argument holding the parameter's
        /// choices.
        /// </summary>
        internal static readonly string HeartCycleKey = "Heart Cycle";
        internal static readonly string HeartCycleMetaKey = "HeartCycleMeta";
        /// <summary>
        /// Fallbacks used when the meta has no HeartCycleMeta or Heart Cycle argument, or has an
        /// empty one.
        /// </summary>
        private static string HeartCycleMeta = "[1 2 3 4 5]";
        private static string HeartCycleDefaultValue = "1";



        /// <summary>
        /// Traces;
        /// </summary>
        public StraightLine Time { get; private set; }

        public FloatParameter HeartCycle { get; private set; }// Meta需要和以前保持相同数值

        public HeartRate(ItemMeta meta, Alsaren.Modules.MeasureModule.Items.IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Time = meta.ChildItems[TimeKey].CreateItem(this) as StraightLine;
            // Time is added as a child only when the created item is a StraightLine.
            if (Time != null)
            {
                ChildItems.Add(Time);
            }
            string heartCycleMeta;
            if (!meta.TryGetArgValue(HeartCycleMetaKey, out heartCycleMeta) || string.IsNullOrEmpty(heartCycleMeta))
            {
                heartCycleMeta = HeartCycleMeta;
            }
            string heartCycleDefault;
            if (!meta.TryGetArgValue(HeartCycleKey, out heartCycleDefault) || string.IsNullOrEmpty(heartCycleDefault))
            {
                heartCycleDefault = HeartCycleDefaultValue;
            }
            HeartCycle =
                MeasureItem.CreateArrayFloatParam(HeartCycleKey, heartCycleMeta, heartCycleDefault);
            HeartCycle.ValueChanged += OnHeartCycleChanged;
        }

        /// <summary>
        /// This item is recalculated before its parent, so the parent's calculation runs after this
        /// item's HR values have been rewritten.
        /// </summary>
        private void OnHeartCycleChanged(object sender, EventArgs e)
        {
            if (Calculator != null) Calculator.Calculate();
            if (Parent != null && Parent.Calculator != null)
            {
                Parent.Calculator.Calculate();
            }
        }

        /// <summary>
        /// Rejects a null meta or a BaseType other than Hr with ArgumentException, then attaches a
        /// HeartRateCalculator.
        /// </summary>
        internal static HeartRate Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Hr)
            {
                throw new ArgumentException();
            }
            var result = new HeartRate(meta, parent);
            result.Calculator = new HeartRateCalculator(result);
            return result;
        }

        internal class HeartRateCalculator : Calculator<HeartRate>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "HR", HeartRate.HeartCycleKey }; 
                }
            }

            public HeartRateCalculator(HeartRate item) : base(item) {}
            internal HeartRateCalculator() { }

            protected override void OnCalculate()
            {
                // Needs both this item's feature and a feature on the Time line; otherwise the
                // previous values are left in place.
                if (RefItem.Feature != null && RefItem.Time.Feature != null)
                {
                    RefItem.Feature.Values.Clear(); // events
                    // Input
                    var time = 0D;
                    // The parameter value is truncated to an int, so 2.7 would count as 2 cycles.
                    var heartCycle = (int)RefItem.HeartCycle.Value; // 给参数赋初值
                    // Output unit define
                    Unit hrUnit = Unit.HR;

                    // If the Time feature's value is not a FloatValue, time stays 0 and
                    // GeneralFormulas.HR receives zero.
                    var timeValue = RefItem.Time.Feature.Value as FloatValue;
                    if (timeValue != null)
                    {
                        time = timeValue.Value;
                    }

                    // Formulate Calculation
                    var heartRate = GeneralFormulas.HR(heartCycle, time);
                    
                    foreach (var output in Outputs)
                    {
                        // Hr means (60 * heartcycles) / time
                        if (string.Equals(output.Name, "HR"))
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(heartRate), hrUnit);
                        }
                        // When heart cycle changes, update cycle because hr has result.
                        else if (string.Equals(output.Name, HeartRate.HeartCycleKey))
                        {
                            // The cycle count is written without rounding and with Unit.None.
                            RefItem.Feature.UpdateValue(output, (float)heartCycle, Unit.None);
                        }
                    }
                }
            }
        }
    }
}
