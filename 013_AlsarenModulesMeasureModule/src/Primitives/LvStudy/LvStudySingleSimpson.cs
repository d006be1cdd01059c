/*
 * Computes single-plane left-ventricle volumes from one diastolic and one systolic Simpson trace.
 * The constructor builds the LVEDV and LVESV children from the meta and keeps those that are
 * MultiSimpsonPath. Create checks the base type and attaches LvSingleSimpsonCal. The calculator
 * reads each child's working feature, takes its centre-line length and splitter widths, and calls
 * LvSimsonVolume with the same width array for both width arguments.
 */
using System;
using System.ComponentModel.Composition;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using System.Windows;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Calculators;
using System.Windows.Resources;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class LvStudySingleSimpson : ProtocolItem
    {
        /// <summary>
        /// Keys looked up directly in meta.ChildItems by the constructor, so both entries are
        /// expected in the meta.
        /// </summary>
        public static readonly string LvedvKey = "LVEDV";
        public static readonly string LvesvKey = "LVESV";
        /// <summary>
        /// Null when the child created from LvedvKey is not a MultiSimpsonPath; Lvedv in the
        /// calculator then returns NaN.
        /// </summary>
        public MultiSimpsonPath Lvedv { get; private set; }

        public MultiSimpsonPath Lvesv { get; private set; }

        public LvStudySingleSimpson(ItemMeta meta, IMeasureItem parent) : base(meta, false, parent) 
        {
            Lvedv = meta.ChildItems[LvedvKey].CreateItem(this) as MultiSimpsonPath;
            
            if (Lvedv != null)
            {
                ChildItems.Add(Lvedv);
            }

            Lvesv = meta.ChildItems[LvesvKey].CreateItem(this) as MultiSimpsonPath;
            
            if (Lvesv != null)
            {
                ChildItems.Add(Lvesv);
            }
        }

        /// <summary>
        /// Throws ArgumentException for a null meta or a base type other than LvSingleSimpson.
        /// </summary>
        internal static LvStudySingleSimpson Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvSingleSimpson)
            {
                throw new ArgumentException();
            }

            var item = new LvStudySingleSimpson(meta, parent);
            item.Calculator = new LvSingleSimpsonCal(item);
            return item;
        }

        internal class LvSingleSimpsonCal : LvStudyExBaseCal<LvStudySingleSimpson>
        {
            internal LvSingleSimpsonCal(LvStudySingleSimpson item) : base(item) { }

            internal LvSingleSimpsonCal() { }

            /// <summary>
            /// Returns NaN with no base fallback when the diastolic child, its working method or a
            /// SimpsonPathFeature is missing.
            /// </summary>
            protected override float Lvedv()
            {
                float result = float.NaN;

                var nlLvedvPath = RefItem as LvStudySingleSimpson != null && ((LvStudySingleSimpson)RefItem).Lvedv != null 
                    && ((LvStudySingleSimpson)RefItem).Lvedv.WorkingMethod != null ?
                    ((LvStudySingleSimpson)RefItem).Lvedv.WorkingMethod.Feature as SimpsonPathFeature:
                    null;

                if (nlLvedvPath != null)
                {
                    // The centre-line length is rounded with RoundValue before it enters the
                    // formula, and the volume is rounded again afterwards.
                    float length = RoundValue(nlLvedvPath.CenterLineLength);
                    int j = 0;
                    // Up to SplitterCount widths are copied in the feature's enumeration order;
                    // any unused slots stay zero.
                    float[] widths = new float[SimpsonPath.SplitterCount];
                    foreach (var kvp in nlLvedvPath.HorizontalSplitterLegths)
                    {
                        widths[j++] = kvp.Value;
                    }

                    // The same widths array is passed as both width arguments, so one trace stands
                    // in for both planes.
                    result = RoundValue(CardiacFormulas.LvSimsonVolume(length, widths, widths, SimpsonPath.SplitterCount));
                }

               return result;
            }

            /// <summary>
            /// Systolic counterpart of Lvedv that reads the Lvesv child and returns NaN when it or
            /// its feature is absent.
            /// </summary>
            protected override float Lvesv()
            {
                float result = float.NaN;

                var nlLvesvPath = RefItem as LvStudySingleSimpson != null && ((LvStudySingleSimpson)RefItem).Lvesv != null 
                    && ((LvStudySingleSimpson)RefItem).Lvesv.WorkingMethod != null ?
                    ((LvStudySingleSimpson)RefItem).Lvesv.WorkingMethod.Feature as SimpsonPathFeature :
                    null;

                if (nlLvesvPath != null)
                {
                    float length = RoundValue(nlLvesvPath.CenterLineLength);
                    int j = 0;
                    float[] widths = new float[SimpsonPath.SplitterCount];
                    j = 0;
                    foreach (var kvp in nlLvesvPath.HorizontalSplitterLegths)
                    {
                        widths[j++] = kvp.Value;
                    }

                    result = RoundValue(CardiacFormulas.LvSimsonVolume(length, widths, widths, SimpsonPath.SplitterCount));
                }

               return result;
            }
        }
    }
}
