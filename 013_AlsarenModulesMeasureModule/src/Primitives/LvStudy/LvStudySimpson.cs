/*
 * Combines four Simpson traces, the A2C and A4C views each at diastole and systole, into biplane
 * left-ventricle volumes. The constructor creates each child from the meta's child definition
 * under a fixed key. It keeps in ChildItems only the children that are MultiSimpsonPath. Create
 * checks the base type and attaches LvSimpsonCal. For each phase, the calculator reads both views'
 * working-method features, averages their centre-line lengths and passes both sets of splitter
 * widths to LvSimsonVolume. A volume stays NaN until both views for that phase are present.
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
    public class LvStudySimpson : ProtocolItem
    {

        /// <summary>
        /// Keys into meta.ChildItems; the constructor looks up each one directly without first
        /// checking that it exists.
        /// </summary>
        public static readonly string A2CLvedvKey = "A2C LVEdV";
        public static readonly string A2CLvesvKey = "A2C LVESV";

        public static readonly string A4CLvedvKey = "A4C LVEdV";
        public static readonly string A4CLvesvKey = "A4C LVESV";

        /// <summary>
        /// Null when the created child is not a MultiSimpsonPath; the calculator then leaves the
        /// matching volume as NaN.
        /// </summary>
        public MultiSimpsonPath A2CLvedv { get; private set; }
        public MultiSimpsonPath A2CLvesv { get; private set; }

        public MultiSimpsonPath A4CLvedv { get; private set; }
        public MultiSimpsonPath A4CLvesv { get; private set; }

        public LvStudySimpson(ItemMeta meta, IMeasureItem parent) : base(meta, false, parent) 
        {
            // CreateItem receives this item as parent, and the child is registered in ChildItems
            // only if the cast succeeds.
            A2CLvedv = meta.ChildItems[A2CLvedvKey].CreateItem(this) as MultiSimpsonPath;
            
            if (A2CLvedv != null)
            {
                ChildItems.Add(A2CLvedv);
            }

            A2CLvesv = meta.ChildItems[A2CLvesvKey].CreateItem(this) as MultiSimpsonPath;
            
            if (A2CLvesv != null)
            {
                ChildItems.Add(A2CLvesv);
            }

            A4CLvedv = meta.ChildItems[A4CLvedvKey].CreateItem(this) as MultiSimpsonPath;
           
            if (A4CLvedv != null)
            {
                ChildItems.Add(A4CLvedv);
            }

            A4CLvesv = meta.ChildItems[A4CLvesvKey].CreateItem(this) as MultiSimpsonPath;
            
            if (A4CLvesv != null)
            {
                ChildItems.Add(A4CLvesv);
            }
        }

        /// <summary>
        /// Rejects a null meta, or any base type other than LvSimpson, with ArgumentException.
        /// </summary>
        internal static LvStudySimpson Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvSimpson)
            {
                throw new ArgumentException();
            }

            var item = new LvStudySimpson(meta, parent);
            item.Calculator = new LvSimpsonCal(item);
            return item;
        }

        internal class LvSimpsonCal : LvStudyExBaseCal<LvStudySimpson>
        {
            internal LvSimpsonCal(LvStudySimpson item) : base(item) { }

            internal LvSimpsonCal() { }

            /// <summary>
            /// Biplane diastolic volume. Both diastolic features must exist, otherwise NaN is
            /// returned; unlike LvStudySimple, there is no base fallback.
            /// </summary>
            protected override float Lvedv()
            {
                float result = float.NaN;

                // The guard checks the item type, the child and its working method before reading
                // Feature. The as-cast yields null when the feature is not a SimpsonPathFeature.
                var a2cLvedvPath = RefItem as LvStudySimpson != null && ((LvStudySimpson)RefItem).A2CLvedv != null 
                    && ((LvStudySimpson)RefItem).A2CLvedv.WorkingMethod != null ?
                    ((LvStudySimpson)RefItem).A2CLvedv.WorkingMethod.Feature as SimpsonPathFeature :
                    null;

                var a4cLvedvPath = RefItem as LvStudySimpson != null && ((LvStudySimpson)RefItem).A4CLvedv != null
                    && ((LvStudySimpson)RefItem).A4CLvedv.WorkingMethod != null ?
                    ((LvStudySimpson)RefItem).A4CLvedv.WorkingMethod.Feature as SimpsonPathFeature :
                    null;

                if (a2cLvedvPath != null && a4cLvedvPath != null)
                {
                    double a2cLength = a2cLvedvPath.CenterLineLength;
                    double a4cLength = a4cLvedvPath.CenterLineLength;
                    // Both arrays have SplitterCount (20) slots. The copy loops fill them in the
                    // dictionaries' enumeration order, so a feature holding fewer widths leaves
                    // trailing zeros.
                    float[] a2cWidths = new float[SimpsonPath.SplitterCount];


                    int j = 0;
                    foreach (var kvp in a4cLvedvPath.HorizontalSplitterLegths)
                    {
                        a2cWidths[j++] = kvp.Value;
                    }

                    float[] a4cWidths = new float[SimpsonPath.SplitterCount];
                    j = 0;
                    foreach (var kvp in a2cLvedvPath.HorizontalSplitterLegths)
                    {
                        a4cWidths[j++] = kvp.Value;
                    }

                    // The length is the mean of the two centre lines. For example, 8.0 and 8.4
                    // give 8.2, which LvSimsonVolume uses together with both width arrays and
                    // SplitterCount.
                    float length = (float)((a2cLength + a4cLength) / 2.0);
                    result = RoundValue(CardiacFormulas.LvSimsonVolume(length, a2cWidths, a4cWidths, SimpsonPath.SplitterCount));
                }

                return result;
            }

            /// <summary>
            /// Same procedure as Lvedv, applied to the systolic children A2CLvesv and A4CLvesv; it
            /// returns NaN unless both are present.
            /// </summary>
            protected override float Lvesv()
            {
                float result = float.NaN;

                var a2cLvesvPath = RefItem as LvStudySimpson != null && ((LvStudySimpson)RefItem).A2CLvesv != null
                    && ((LvStudySimpson)RefItem).A2CLvesv.WorkingMethod != null ?
                    ((LvStudySimpson)RefItem).A2CLvesv.WorkingMethod.Feature as SimpsonPathFeature :
                    null;

                var a4cLvesvPath = RefItem as LvStudySimpson != null && ((LvStudySimpson)RefItem).A4CLvesv != null
                    && ((LvStudySimpson)RefItem).A4CLvesv.WorkingMethod != null
                    ? ((LvStudySimpson)RefItem).A4CLvesv.WorkingMethod.Feature as SimpsonPathFeature
                    : null;

                if (a2cLvesvPath != null && a4cLvesvPath != null)
                {
                    var a2cLength = a2cLvesvPath.CenterLineLength;
                    var a4cLength = a4cLvesvPath.CenterLineLength;
                    float[] a2cWidths = new float[SimpsonPath.SplitterCount];


                    int j = 0;
                    foreach (var kvp in a4cLvesvPath.HorizontalSplitterLegths)
                    {
                        a2cWidths[j++] = kvp.Value;
                    }

                    float[] a4cWidths = new float[SimpsonPath.SplitterCount];
                    j = 0;
                    foreach (var kvp in a2cLvesvPath.HorizontalSplitterLegths)
                    {
                        a4cWidths[j++] = kvp.Value;
                    }

                    float length = (float)((a2cLength + a4cLength) / 2.0);
                    result = RoundValue(CardiacFormulas.LvSimsonVolume(length, a2cWidths, a4cWidths, SimpsonPath.SplitterCount));
                }

               return result;
            }
        }
    }
}
