using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.FourDMode;
using Alsaren.Modules.FourD.View.ModeViewModels;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.FourD
{
    /// <summary>
    /// The 3D/4D pages' transparency slider: the parameter it turns follows the render type.
    /// </summary>
    [Collection("Foundation statics")]
    public class TransparencyAdapterTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void EnteringFreeViewTurnsTheSliderToTheFreeViewTransparency()
        {
            var mode = new Tissue3DModeImpl("V3D", new InterfaceDouble<ILiveVisual>().Object, new InterfaceDouble<IModeMeta>().Object);
            var parameters = (RecordNamedList<ParameterBase>)mode.Parameters;
            parameters.Add(new StringParameter(new EnumMeta("D3_RENDER_GRAY_MAP_NAME", new[] { "Kidney", "Surface" })) { Name = "D3_RENDER_GRAY_MAP_NAME", Value = "Surface" });
            parameters.Add(new StringParameter(new EnumMeta("D3_RENDER_TYPE_NAME", new[] { "Gray", "GrayInv" })) { Name = "D3_RENDER_TYPE_NAME", Value = "Gray" });
            var factor = new FloatParameter(new LinearMeta("D3_TRANSPARENCY_FACTOR", 0, 100, 11)) { Name = "D3_TRANSPARENCY_FACTOR" };
            var freeView = new FloatParameter(new LinearMeta("D3_TRANSPARENCY_94", 0, 100, 11)) { Name = "D3_TRANSPARENCY_94" };
            parameters.Add(factor);
            parameters.Add(freeView);
            var adapter = new TransparencyAndThresholdAdapter(RecordParams.D3_TRANSPARENCY_FACTOR) { TargetViewModel = new UpDownViewModel("Transparency") };
            adapter.Update(mode, new UIParamMeta());
            mode.Start3DBuildRequest();

            mode.FreeView = true;
            adapter.Index = 4;
            Assert.Equal(40f, freeView.Value);
            Assert.Equal(0f, factor.Value);

            mode.FreeView = false;
            adapter.Index = 2;
            Assert.Equal(20f, factor.Value);
            Assert.Equal(40f, freeView.Value);
        }
    }
}
