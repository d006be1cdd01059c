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
        public void TheSliderTurnsTheTransparencyOfTheSelectedRenderType()
        {
            var mode = new Tissue3DModeImpl("V3D", new InterfaceDouble<ILiveVisual>().Object, new InterfaceDouble<IModeMeta>().Object);
            var parameters = (RecordNamedList<ParameterBase>)mode.Parameters;
            var grayMap = new StringParameter(new EnumMeta("D3_RENDER_GRAY_MAP_NAME", new[] { "Kidney", "Surface" })) { Name = "D3_RENDER_GRAY_MAP_NAME", Value = "Surface" };
            var renderType = new StringParameter(new EnumMeta("D3_RENDER_TYPE_NAME", new[] { "Gray", "GrayInv", "Color" })) { Name = "D3_RENDER_TYPE_NAME", Value = "Gray" };
            var factor = new FloatParameter(new LinearMeta("D3_TRANSPARENCY_FACTOR", 0, 100, 11)) { Name = "D3_TRANSPARENCY_FACTOR" };
            var inverted = new FloatParameter(new LinearMeta("D3_TRANSPARENCY_FACTOR_INV", 0, 100, 11)) { Name = "D3_TRANSPARENCY_FACTOR_INV" };
            parameters.Add(grayMap);
            parameters.Add(renderType);
            parameters.Add(factor);
            parameters.Add(inverted);

            var adapter = new TransparencyAndThresholdAdapter(RecordParams.D3_TRANSPARENCY_FACTOR) { TargetViewModel = new UpDownViewModel("Transparency") };
            adapter.Update(mode, new UIParamMeta());
            adapter.Index = 3;
            Assert.Equal(30f, factor.Value);

            renderType.Value = "GrayInv";
            adapter.Index = 5;
            Assert.Equal(50f, inverted.Value);
            Assert.Equal(30f, factor.Value);

            // only the gray render types have a transparency of their own
            Assert.Throws<NotSupportedException>(() => renderType.Value = "Color");
        }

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
