using System.Collections.Generic;
using System.Linq;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.FourDMode;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Enums
{
    /// <summary>
    /// A stored 3D image's mode gives its visual one area per value of VisualAreaIndicator, which
    /// it lists by enumerating the enum.
    /// </summary>
    public class Tissue3DAreasTests
    {
        [Fact]
        public void The3DModeAddsEachIndicatorsAreaOnce()
        {
            var schema = new InterfaceDouble<ILayoutSchema>().Object;
            var scanImage = new InterfaceDouble<IScanImage>().Answer("LayoutSchema", schema).Object;
            var manager = new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object;
            var areas = new List<IVisualArea>();
            var visual = new InterfaceDouble<IVisual>().Answer("Manager", manager).Answer("VisualAreas", areas).Object;

            new LorvizoTissue3DMode("Tissue3D", visual, new InterfaceDouble<IModeMeta>().Object);

            Assert.Equal(new[] { VisualAreaIndicator.Gloable, VisualAreaIndicator.A, VisualAreaIndicator.B, VisualAreaIndicator.C, VisualAreaIndicator.ThreeD },
                areas.Cast<LorvizoTissue3DArea>().Select(x => x.Indicator).ToArray());
        }
    }
}
