using System.Collections.Generic;
using Alsaren.Models.AdditionalFeatures;
using Alsaren.Models.AdditionalFeatures.MicroImage;
using Alsaren.Models.AdditionalFeatures.NeedleEnhance;
using Alsaren.Models.AdditionalFeatures.PView;
using Alsaren.Models.Adorners.CenterLines;
using Alsaren.Models.Adorners.RoiLayers;
using Alsaren.Models.Adorners.TgcBars;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Functions;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Models.SpecificImpl.Functions.CBISync;
using Alsaren.Models.SpecificImpl.PWV;
using Alsaren.Models.TView;
using Alsaren.Models.Zoom;
using Alsaren.Modules.ECG;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: the functions the live visual lists (its SupportedFunctions), by
    /// the names the touch panel, the title bar and the modules look them up under.
    /// </summary>
    public class FunctionFactory : IFunctionFactory
    {
        /// <summary>
        /// The optional features; each adapter shows its button while its function is enabled.
        /// </summary>
        public IList<IFunction> CreateFunctions(IVisual visual)
        {
            return new List<IFunction>
            {
                new LivePanoramaViewFunction(visual),
                new ECGFunction(visual),
                new SimultaneousTFViewer(visual),
                new LiveMicroImageFunction(visual),
                new NeedleEnhanceFunction(visual),
                new ElastoImageFunction(visual),
                new VTissueFunction(visual),
                new TDIModeFunction(visual),
                new SteerFunction(visual),
                new ColorMapConfigFunction(visual),
                new PulseWaveVelocityFunction(visual),
                new CBISyncDisplayFunction(visual),
                new Alsaren.Models.FourDMode.Tissue4DFunction(visual)
            };
        }

        /// <summary>
        /// The functions every visual has (the touch panel reads these without checks).
        /// </summary>
        public IList<IFunction> CreateMandatoryFunctions(IVisual visual)
        {
            return new List<IFunction>
            {
                new VisualStateFunction(visual),
                new CenterLineFunction(visual),
                new BiopsyFunction(visual),
                new TViewFunction(visual),
                new ZoomFunction(),
                new OutputLevelFunction(),
                new TgcBarFunction(visual),
                new PreDopplerFunction(visual),
                new MdLineLayer()
            };
        }

        /// <summary>
        /// The functions start in their own default state; the acquisition that would set them
        /// from the probe is a stand-in here.
        /// </summary>
        public void InitializeFunctions(IVisual visual)
        {
        }
    }
}
