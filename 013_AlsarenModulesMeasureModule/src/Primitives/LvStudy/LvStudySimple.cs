/*
 * Builds a left-ventricle study item from two straight lines and computes its cardiac outputs.
 * Each factory checks the meta's base type, creates the item and attaches an LvStudySimpleCal. The
 * calculator reads the length of Line1 for the diastolic values and the length of Line2 for the
 * systolic values. It picks the Cube or Teichholz volume functions from WorkingFormular and rounds
 * each result. When a needed line or its geometry is missing, each override returns the base
 * calculator's value instead.
 */
using System;
using System.ComponentModel.Composition;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using System.Windows;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    class LvStudySimple : TwoStraightLine
    {
        public LvStudySimple(ItemMeta meta, IMeasureItem parent) : base(meta, parent) { }

        /// <summary>
        /// Factory for the LvSimpleTissue type; any other BaseType throws ArgumentException. The
        /// calculator is attached after construction because its constructor takes the finished
        /// item.
        /// </summary>
        internal static LvStudySimple CreateLvSimpleTissue(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.LvSimpleTissue)
            {
                throw new ArgumentException();
            }
            var item = new LvStudySimple(meta, parent);
            item.Calculator = new LvStudySimpleCal(item);
            return item;
        }

        /// <summary>
        /// Same as CreateLvSimpleTissue but accepts only LvSimpleTissueTm; both types end up with
        /// an identical item and calculator.
        /// </summary>
        internal static LvStudySimple CreateLvSimpleTissueTm(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.LvSimpleTissueTm)
            {
                throw new ArgumentException();
            }
            var item = new LvStudySimple(meta, parent);
            item.Calculator = new LvStudySimpleCal(item);
            return item;
        }


        /// <summary>
        /// Keys returned by SupportedFormulars. Lvedv and Lvesv compare WorkingFormular only
        /// against CubeKey, so any other value, TeichKey included, selects the Teichholz functions.
        /// </summary>
        internal static string CubeKey = "Cube";
        internal static string TeichKey = "Teich";

        

        internal class LvStudySimpleCal : LvStudyExBaseCal<LvStudySimple>
        {
            protected internal override string[] SupportedFormulars
            {
                get
                {
                    return new string[] { CubeKey, TeichKey };
                }
            }

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    // Of these keys, only LVEDV, LVESV, LVIDd Index, LVIDs Index and %FS have
                    // overrides in this class.
                    return new string[] { "LV Study", "LVEDV", "LVESV", "SV", "EF", "CO", "SI", "CI", "LVIDd Index", "LVIDs Index", "%FS" };
                }
            }

            internal LvStudySimpleCal(LvStudySimple item) : base(item) { }

            internal LvStudySimpleCal() { }

            /// <summary>
            /// Line1 is the diastolic dimension. Its GeoFeature length goes to EDV_Cube when
            /// WorkingFormular equals CubeKey and to EDV_Teichholz otherwise, and RoundValue rounds
            /// the result. The NaN initializer is always overwritten by one of the two branches.
            /// </summary>
            protected override float Lvedv()
            {
                float result = float.NaN;

                if (RefItem != null && RefItem.Line1 != null && RefItem.Line1.GeoFeature != null)
                {
                    float length = (float)RefItem.Line1.GeoFeature.Length;

                    bool isCube = string.Equals(WorkingFormular, CubeKey);
                    result = RoundValue(isCube ? CardiacFormulas.EDV_Cube(length) : CardiacFormulas.EDV_Teichholz(length));
                }
                else
                {
                    // Without a measured Line1 the base calculator supplies the value.
                    result = base.Lvedv();
                }

                return result;
            }

            /// <summary>
            /// Mirror of Lvedv that uses Line2 as the systolic dimension and the ESV functions.
            /// </summary>
            protected override float Lvesv()
            {
                float result = float.NaN;

                if (RefItem != null && RefItem.Line2 != null && RefItem.Line2.GeoFeature != null)
                {
                    float length = (float)RefItem.Line2.GeoFeature.Length;

                    bool isCube = string.Equals(WorkingFormular, CubeKey);
                    result = RoundValue(isCube ? CardiacFormulas.ESV_Cube(length) : CardiacFormulas.ESV_Teichholz(length));
                }
                else
                {
                    result = base.Lvesv();
                }
                return result;
            }

            /// <summary>
            /// Indexes the Line1 length by the current exam's BSA. The BSA is fetched from the
            /// measure service on every call, so a changed BSA is used at the next calculation.
            /// </summary>
            protected override float LVIDdIndex()
            {
                float result = float.NaN;

                if (RefItem != null && RefItem.Line1 != null && RefItem.Line1.GeoFeature != null)
                {
                    IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
                    float bsa = measureService.Settings.GetCurrentExamBSA();
                    result = RoundValue(CardiacFormulas.LVIDdIndex((float)RefItem.Line1.GeoFeature.Length, bsa));
                }
                else
                {
                    result = base.LVIDdIndex();
                }

                return result;
            }

            /// <summary>
            /// Same as LVIDdIndex but for the Line2 length.
            /// </summary>
            protected override float LVIDsIndex()
            {
                float result = float.NaN;

                if (RefItem != null && RefItem.Line2 != null && RefItem.Line2.GeoFeature != null)
                {
                    IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
                    float bsa = measureService.Settings.GetCurrentExamBSA();
                    result = RoundValue(CardiacFormulas.LVIDsIndex((float)RefItem.Line2.GeoFeature.Length, bsa));
                }
                else
                {
                    result = base.LVIDsIndex();
                }

                return result;
            }

            /// <summary>
            /// Fractional shortening needs both lines: the Line1 length is passed first and the
            /// Line2 length second. If either line or its geometry is missing, the base value is
            /// returned.
            /// </summary>
            protected override float Fs()
            {
                float result = float.NaN;

                if (RefItem != null && RefItem.Line2 != null && RefItem.Line2.GeoFeature != null
                    && RefItem.Line1 != null && RefItem.Line1.GeoFeature != null)
                {
                    result = RoundValue(CardiacFormulas.PercentFS((float)RefItem.Line1.GeoFeature.Length, (float)RefItem.Line2.GeoFeature.Length));
                }
                else
                {
                    result = base.Fs();
                }

                return result;
            }
        }
    }
}
