/*
 * Computes the derived cardiac values of an LV study from six wall and cavity dimensions that a
 * subclass supplies through TryGetParameters. OnCalculate clears the feature and writes an empty
 * primary value. When the parameters are available, it picks the Teichholz or Cube volume formulas
 * by WorkingFormular and reads the exam BSA from the measure service. It takes a heart rate from
 * the view of the first hosted child geometry, then writes each computed value to the output with
 * the matching name. The base TryGetParameters returns false, so without an override only the
 * cleared feature and the empty primary value remain.
 */
#region

using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Services.SystemServices;

#endregion

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    #region LV Study() calculator

    /// <summary>
    /// Generic over the protocol item it calculates for. Subclasses supply the measured dimensions
    /// by overriding TryGetParameters; everything downstream of that is shared here.
    /// </summary>
    internal class LvStudyCal<T> : Calculator<T> where T : ProtocolItem
    {
        #region Constructors

        /// <summary>
        /// Binds the calculator to the item whose Feature receives the results.
        /// </summary>
        protected LvStudyCal(T item) : base(item)
        {
        }

        internal LvStudyCal()
        {
        }

        #endregion

        #region Overrides of Calculator<T>

        /// <summary>
        /// Lists two formula names. OnCalculate uses the Cube formulas only when WorkingFormular
        /// equals Cube exactly; any other value, including Teichholz, takes the Teichholz branch.
        /// </summary>
        protected internal override string[] SupportedFormulars
        {
            get
            {
                return new[]
                    {
                        Teichholz, 
                        Cube
                    };
            }
        }

        /// <summary>
        /// These 22 keys are matched by exact, case-sensitive comparison in the output loop of
        /// OnCalculate. Each key except "LV Study" has a branch there, so renaming one here without
        /// renaming it in that loop leaves its output unwritten.
        /// </summary>
        protected internal override string[] SupportedOutputKeys
        {
            get
            {
                return new[]
                    {
                        "LV Study",
                        "LVEDV",
                        "LVESV",
                        "SV",
                        "EF",
                        "CO",
                        "SI",
                        "CI",
                        "LVIDd Index",
                        "LVd Mass",
                        "LVd Mass Index",
                        "LVd Mass(ASE)",
                        "LVd Mass Index(ASE)",
                        "LVIDs Index",
                        "LVs Mass",
                        "LVs Mass Index",
                        "LVs Mass(ASE)",
                        "LVs Mass Index(ASE)",
                        "%FS",
                        "%IVS",
                        "%LVPW",
                        "RWT"
                    };
            }
        }

        /// <summary>
        /// Compared ordinally against WorkingFormular, so "cube" in a different case would not
        /// select the Cube formulas.
        /// </summary>
        const string Teichholz = "Teichholz";

        const string Cube = "Cube";

        /// <summary>
        /// Contract for subclasses: return true only when all six values are usable. The systolic
        /// septum, cavity and posterior wall come first, then their diastolic counterparts. This
        /// base returns false with every value NaN, which makes OnCalculate skip all calculations.
        /// </summary>
        protected virtual bool TryGetParameters(out float ivss, out float lvids, out float lvpws, out float ivsd,
                                                out float lvidd, out float lvpwd)
        {
            ivss = float.NaN;

            lvids = float.NaN;

            lvpws = float.NaN;

            ivsd = float.NaN;

            lvidd = float.NaN;

            lvpwd = float.NaN;

            return false;
        }

        /// <summary>
        /// Runs nothing when RefItem has no Feature. Otherwise the feature is always reset before
        /// any new value is written.
        /// </summary>
        protected override void OnCalculate()
        {
            if (RefItem.Feature != null)
            {
                // Clearing first keeps values from an earlier calculation from surviving when
                // TryGetParameters now fails.
                RefItem.Feature.Values.Clear();

                // The primary output gets an empty string value, so the feature holds that entry
                // even when no numbers follow.
                RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);

                float ivss, lvids, lvpws, ivsd, lvidd, lvpwd;

                if (TryGetParameters(out ivss, out lvids, out lvpws, out ivsd, out lvidd, out lvpwd))
                {
                    // Read on every calculation. BSA feeds SI, CI and every index value below.
                    float bsa = ServiceManager.Instance.GetService<IMeasureService>().Settings.
                                                         GetCurrentExamBSA();

                    bool isCube = string.Equals(WorkingFormular, Cube);

                    // Both volumes are rounded before SV and EF are derived, so SV and EF come
                    // from the rounded volumes that are also written out.
                    float lvedv = RoundValue(isCube ? CardiacFormulas.EDV_Cube(lvidd) : CardiacFormulas.EDV_Teichholz(lvidd));

                    float lvesv = RoundValue(isCube ? CardiacFormulas.ESV_Cube(lvids) : CardiacFormulas.ESV_Teichholz(lvids));

                    float sv = RoundValue(CardiacFormulas.SV(lvedv, lvesv));

                    float si = RoundValue(CardiacFormulas.SI(sv, bsa));

                    float ef = RoundValue(CardiacFormulas.EF(lvedv, lvesv));

                    // CO and CI start as NaN and are written as NaN unless a usable heart rate is
                    // found below.
                    float co = float.NaN;

                    float ci = float.NaN;

                    IVisualArea view = null;

                    // The first child that is a GeometryFeature with a HostArea supplies the view.
                    // If there is none, view stays null and is passed to FindHeartRateValue as
                    // null.
                    foreach (var pair in RefItem.Feature.ChildFeatures)
                    {
                        var polyline = pair.Value as GeometryFeature;

                        if (polyline != null && polyline.HostArea != null)
                        {
                            view = polyline.HostArea;

                            break;
                        }
                    }

                    FloatValue hr = ValueReferenceProcessor.FindHeartRateValue(RefItem, view);

                    // Both a missing heart-rate value and a NaN one leave CO and CI as NaN.
                    if (hr != null && !float.IsNaN(hr.Value))
                    {
                        co = RoundValue(CardiacFormulas.CO(sv, hr.Value));

                        ci = RoundValue(CardiacFormulas.CI(sv, bsa, hr.Value));
                    }

                    float fs = RoundValue(CardiacFormulas.PercentFS(lvidd, lvids));

                    float ivs = RoundValue(CardiacFormulas.PercentIVS(ivss, ivsd));

                    float lvpwpercent = RoundValue(CardiacFormulas.PercentLVPW(lvpws, lvpwd));

                    float lvididx = RoundValue(CardiacFormulas.LVIDdIndex(lvidd, bsa));

                    // The mass values pass 5 to RoundValue, unlike the other values, and each mass
                    // index is then computed from that rounded mass rather than from the raw one.
                    float lvmass = RoundValue(CardiacFormulas.LVdMass(ivsd, lvidd, lvpwd), 5);

                    float lvmassidx = RoundValue(CardiacFormulas.LVdMassIndex(lvmass, bsa));

                    float lvmassASE = RoundValue(CardiacFormulas.LVdMass_ASE(ivsd, lvidd, lvpwd), 5);

                    float lvmassidxASE = RoundValue(CardiacFormulas.LVdMassIndex_ASE(lvmassASE, bsa));

                    float lvidsidx = RoundValue(CardiacFormulas.LVIDsIndex(lvids, bsa));

                    float lvsmass = RoundValue(CardiacFormulas.LVsMass(ivss, lvids, lvpws), 5);

                    float lvsmassidx = RoundValue(CardiacFormulas.LVsMassIndex(lvsmass, bsa));

                    float lvsmassASE = RoundValue(CardiacFormulas.LVsMass_ASE(ivss, lvids, lvpws), 5);

                    float lvsmassidxASE = RoundValue(CardiacFormulas.LVsMassIndex_ASE(lvsmassASE, bsa));

                    // RWT uses only the diastolic posterior wall and the diastolic cavity
                    // dimension.
                    float rwt = RoundValue(CardiacFormulas.RWT(lvpwd, lvidd));


                    // Only outputs present in Outputs are written, each with the unit given in its
                    // branch: ml for volumes, percent for ratios, kg for masses and per m2 for
                    // indices. An output whose name has no branch, such as "LV Study", is not
                    // touched by this loop.
                    foreach (OutputItem output in Outputs)
                    {
                        if (string.Equals(output.Name, "LVEDV"))
                        {
                            RefItem.Feature.UpdateValue(output, lvedv, Unit.ml);
                        }
                        else if (string.Equals(output.Name, "LVESV"))
                        {
                            RefItem.Feature.UpdateValue(output, lvesv, Unit.ml);
                        }
                        else if (string.Equals(output.Name, "SV"))
                        {
                            RefItem.Feature.UpdateValue(output, sv, Unit.ml);
                        }
                        else if (string.Equals(output.Name, "EF"))
                        {
                            RefItem.Feature.UpdateValue(output, ef, Unit.percent);
                        }
                        else if (string.Equals(output.Name, "%FS"))
                        {
                            RefItem.Feature.UpdateValue(output, fs, Unit.percent);
                        }
                        else if (string.Equals(output.Name, "%IVS"))
                        {
                            RefItem.Feature.UpdateValue(output, ivs, Unit.percent);
                        }
                        else if (string.Equals(output.Name, "%LVPW"))
                        {
                            RefItem.Feature.UpdateValue(output, lvpwpercent, Unit.percent);
                        }
                        else if (string.Equals(output.Name, "CO"))
                        {
                            RefItem.Feature.UpdateValue(output, co, Unit.Lmin);
                        }
                        else if (string.Equals(output.Name, "SI"))
                        {
                            RefItem.Feature.UpdateValue(output, si, Unit.mlm2);
                        }
                        else if (string.Equals(output.Name, "CI"))
                        {
                            RefItem.Feature.UpdateValue(output, ci, Unit.Lminm2);
                        }
                        else if (string.Equals(output.Name, "LVIDd Index"))
                        {
                            RefItem.Feature.UpdateValue(output, lvididx, Unit.cmm2);
                        }
                        else if (string.Equals(output.Name, "LVd Mass"))
                        {
                            RefItem.Feature.UpdateValue(output, lvmass, Unit.kg);
                        }
                        else if (string.Equals(output.Name, "LVd Mass Index"))
                        {
                            RefItem.Feature.UpdateValue(output, lvmassidx, Unit.kgm2);
                        }
                        else if (string.Equals(output.Name, "LVd Mass(ASE)"))
                        {
                            RefItem.Feature.UpdateValue(output, lvmassASE, Unit.kg);
                        }
                        else if (string.Equals(output.Name, "LVd Mass Index(ASE)"))
                        {
                            RefItem.Feature.UpdateValue(output, lvmassidxASE, Unit.kgm2);
                        }
                        else if (string.Equals(output.Name, "LVIDs Index"))
                        {
                            RefItem.Feature.UpdateValue(output, lvidsidx, Unit.cmm2);
                        }
                        else if (string.Equals(output.Name, "LVs Mass"))
                        {
                            RefItem.Feature.UpdateValue(output, lvsmass, Unit.kg);
                        }
                        else if (string.Equals(output.Name, "LVs Mass Index"))
                        {
                            RefItem.Feature.UpdateValue(output, lvsmassidx, Unit.kgm2);
                        }
                        else if (string.Equals(output.Name, "LVs Mass(ASE)"))
                        {
                            RefItem.Feature.UpdateValue(output, lvsmassASE, Unit.kg);
                        }
                        else if (string.Equals(output.Name, "LVs Mass Index(ASE)"))
                        {
                            RefItem.Feature.UpdateValue(output, lvsmassidxASE, Unit.kgm2);
                        }
                        else if (string.Equals(output.Name, "RWT"))
                        {
                            RefItem.Feature.UpdateValue(output, rwt, Unit.None);
                        }
                    }
                }
            }
        }

        #endregion
    }

    #endregion
}
