using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.FourDMode;
using Alsaren.Modules.FourD.View.Pre3DRoi;
using Alsaren.Services.InputServices;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.FourD
{
    /// <summary>
    /// The pre-3D page's render ROI toggles over the active visual's 3D mode.
    /// </summary>
    [Collection("Foundation statics")]
    public class EditRoiTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void TheRoiTogglesFollowThe3DModesRoiParametersAndSwitchThem()
        {
            var visual = new InterfaceDouble<ILiveVisual>().Object;
            var mode = new Tissue3DModeImpl("V3D", visual, new InterfaceDouble<IModeMeta>().Object);
            var fix = new BoolParameter(new BoolMeta("Convex3DfixRoi")) { Name = "Convex3DfixRoi" };
            var edit = new BoolParameter(new BoolMeta("Convex3DeditRoi")) { Name = "Convex3DeditRoi", Value = true };
            ((RecordNamedList<ParameterBase>)mode.Parameters).Add(fix);
            ((RecordNamedList<ParameterBase>)mode.Parameters).Add(edit);
            var active = new InterfaceDouble<IVisual>().Answer("ActiveMode", mode).Object;
            var scanImage = new InterfaceDouble<IScanImage>().Answer("ActiveVisual", active).Object;
            _settings.Services.RegisterService(typeof(IProbeManager), new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object);
            _settings.Services.RegisterService(typeof(ICursorService), new InterfaceDouble<ICursorService>().Answer("ShowCursor", false).Object);

            var page = new EditRoiViewModel("EditRoi");
            page.Initialize();
            Assert.True(page.RenderRoiCurve.IsChecked);
            Assert.False(page.RenderRoiFix.IsChecked);

            fix.Value = true;
            Assert.True(page.RenderRoiFix.IsChecked);

            page.RenderRoiCurve.IsChecked = false;
            Assert.False(edit.Value);
            Assert.True(fix.Value);
        }
    }
}
