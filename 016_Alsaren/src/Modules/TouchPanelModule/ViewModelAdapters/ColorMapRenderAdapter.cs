/*
 * Presents an enum-valued color-map parameter on the touch panel. If the visual that was active at
 * construction offers a ColorMapConfigFunction, the enum values pass through
 * ColorMapConfigFunction.TranslateColorMapDescription before display. Otherwise the base string
 * adapter handles the meta. Any meta other than EnumMeta is rejected with an exception.
 */
using System;
using Alsaren.Models.Base.ParamMetas;
using ParamId = Alsaren.DataManager.Infrastructure.RecordParams;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.AdditionalFeatures;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using System.Collections.Generic;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    public class ColorMapRenderAdapter : StringParameterAdapter
    {
        private ColorMapConfigFunction _colorMapConfigFunction;
        public ColorMapRenderAdapter(ParamId parameterId)
            : base(parameterId)
        {
            IProbeManager probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                IVisual visual = probeManager.ScanImage.ActiveVisual;
                // Looked up only once, here, so later changes of the active visual do not change
                // which path OnParamterMetaChanged takes.
                _colorMapConfigFunction = visual.SupportedFunctions.TryGetItem("ColorMapConfigFunction") as ColorMapConfigFunction;
            }
        }

        protected override void OnParamterMetaChanged()
        {
            var enumMeta = Meta as EnumMeta;
            if (enumMeta == null)
            {
                // A null meta also fails the cast and throws here.
                throw new InvalidOperationException(string.Format("StringParameterAdapter meta can only support EnumMeta."));
            }
            if (_colorMapConfigFunction != null)
            {
                IList<string> values = ColorMapConfigFunction.TranslateColorMapDescription(enumMeta.Values);
                TargetViewModel.UpdateValues(values.ToArray());
            }
            else
            {
                base.OnParamterMetaChanged();
            }
        }
    }
}
