/*
 * Provides the shared calculation for LV study variants that obtain their volumes, dimension
 * indices and %FS from overridable hooks rather than from raw dimensions. OnCalculate resets the
 * feature and writes the primary output as a descriptive string value. It then calls Lvedv and
 * Lvesv, derives SV, SI and EF, and adds CO and CI when a heart rate is found. Every value is
 * rounded as it is written, and outputs are looked up by name and skipped when absent. All hooks
 * return NaN here, so the subclass overrides decide which outputs carry numbers.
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
    #region LvStudyEx base calculator

    /// <summary>
    /// Subclasses override only the hooks for the values they can measure; any hook left alone
    /// stays NaN.
    /// </summary>
    internal class LvStudyExBaseCal<T> : Calculator<T> where T : ProtocolItem
    {
        #region Constructors

        protected LvStudyExBaseCal(T item) : base(item)
        {
        }

        protected LvStudyExBaseCal()
        {
        }

        #endregion

        #region Overrides of Calculator<T>

        /// <summary>
        /// Lists eight keys: the primary "LV Study" and seven volume and flow values.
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
                        "CI"
                    };
            }
        }

        protected override void OnCalculate()
        {
            if (RefItem.Feature != null)
            {
                // Clears old values first so that outputs are never left over from a previous
                // calculation.
                RefItem.Feature.Values.Clear();

                // When a primary output exists, its entry is a StringValue named after it that
                // copies its Description and BriefDescription.
                if (PrimaryOutput != null)
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput.Name,
                                                new StringValue(PrimaryOutput.Name)
                                                    {
                                                        Description      = PrimaryOutput.Description, 
                                                        BriefDescription = PrimaryOutput.BriefDescription
                                                    });
                }

                // Both volumes come from subclass hooks. In this base they return NaN.
                float vol1 = Lvedv();

                float vol2 = Lvesv();

                // SV and EF take the volumes exactly as the hooks return them. The LVEDV and LVESV
                // values written below are rounded separately.
                float sv = RoundValue(CardiacFormulas.SV(vol1, vol2));

                IMeasureService service = ServiceManager.Instance.GetService<IMeasureService>();

                float bsa = service.Settings.GetCurrentExamBSA();

                float si = RoundValue(CardiacFormulas.SI(sv, bsa));

                float ef = RoundValue(CardiacFormulas.EF(vol1, vol2));

                float co = float.NaN;

                float ci = float.NaN;

                IVisualArea view = null;

                // As in the single-calculator LV study, the first child GeometryFeature with a
                // HostArea gives the view used to look up the heart rate; the view stays null when
                // no child qualifies.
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

                // A null or NaN heart rate leaves CO and CI at NaN.
                if (hr != null && !float.IsNaN(hr.Value))
                {
                    co = RoundValue(CardiacFormulas.CO(sv, hr.Value));

                    ci = RoundValue(CardiacFormulas.CI(sv, bsa, hr.Value));
                }

                float lvididx = LVIDdIndex();

                float lvidsidx = LVIDsIndex();

                float fs = Fs();

                // TryGetItem yields null for a name not in Outputs, so each value is written only
                // if its output exists. Each value is passed through RoundValue again at write
                // time.
                OutputItem output = Outputs.TryGetItem("LVEDV");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(vol1), Unit.ml);
                }

                output = Outputs.TryGetItem("LVESV");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(vol2), Unit.ml);
                }

                output = Outputs.TryGetItem("SV");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(sv), Unit.ml);
                }

                output = Outputs.TryGetItem("EF");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(ef), Unit.percent);
                }

                output = Outputs.TryGetItem("CO");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(co), Unit.Lmin);
                }

                output = Outputs.TryGetItem("SI");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(si), Unit.mlm2);
                }

                output = Outputs.TryGetItem("CI");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(ci), Unit.Lminm2);
                }

                output = Outputs.TryGetItem("LVIDd Index");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(lvididx), Unit.cmm2);
                }

                output = Outputs.TryGetItem("LVIDs Index");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(lvidsidx), Unit.cmm2);
                }

                output = Outputs.TryGetItem("%FS");

                if (output != null)
                {
                    RefItem.Feature.UpdateValue(output, RoundValue(fs), Unit.percent);
                }
            }
        }

        /// <summary>
        /// Hook for the end-diastolic volume. The base returns NaN, so LVEDV, SV, EF, SI, CO and CI
        /// are NaN unless it is overridden.
        /// </summary>
        protected virtual float Lvedv()
        {
            return float.NaN;
        }

        protected virtual float Lvesv()
        {
            return float.NaN;
        }

        /// <summary>
        /// The hooks from here down feed only their own output each. The base versions return NaN.
        /// </summary>
        protected virtual float LVIDdIndex()
        {
            return float.NaN;
        }

        protected virtual float LVIDsIndex()
        {
            return float.NaN;
        }

        protected virtual float Fs()
        {
            return float.NaN;
        }

        #endregion
    }

    #endregion
}
