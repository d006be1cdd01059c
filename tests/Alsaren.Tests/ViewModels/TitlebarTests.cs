using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Modules.StatusInfoModule.View.ViewModels;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The main monitor's title bar as the main window makes it at log-on (ShowWorkstation), from the workstation's start
    /// with the shipped settings and the acquisition stand-in's probe.
    /// </summary>
    [Collection("Foundation statics")]
    public class TitlebarTests
    {
        [Fact]
        public void TheTitleBarShowsTheDepthTheBModeScansTo()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var manager = ServiceManager.Instance.GetService<IProbeManager>();
                ((IPostInitialize)manager).PostInitialize();
                var live = manager.ScanImage.LiveVisual;

                var titlebar = new TitlebarViewModel(manager.ScanImage);

                Assert.Equal("8.00", titlebar.Depth);
                live.Tissue.Parameters.TryGetItem(RecordParams.Depth).SetFromString("12");
                Assert.Equal("12.00", titlebar.Depth);
                live.Tissue.Parameters.TryGetItem(RecordParams.Depth).SetFromString("8");
                var slot = manager.ProbeSlots[0];
                slot.Application = slot.CategoryInfos.Single(x => x.Id == "ABD").Applications.Single(x => x.Id == "Kidney");
                slot.ForceActive();
                Assert.Equal("12.00", titlebar.Depth);
                // B+M, CFI, PWD: the depth stays the B mode's.
                foreach (var name in new[] { "TM", "CFI", "PWD" })
                {
                    var mode = live.AvailableModes.Single(x => x.Name == name);
                    mode.Visible = true;
                    Assert.Equal("12.00", titlebar.Depth);
                    mode.Visible = false;
                }
            }
        }

        [Fact]
        public void TheTitleBarShowsTheDepthOfTheVisualMadeActive()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var manager = ServiceManager.Instance.GetService<IProbeManager>();
                ((IPostInitialize)manager).PostInitialize();
                var live = manager.ScanImage.LiveVisual;
                var titlebar = new TitlebarViewModel(manager.ScanImage);
                Assert.Equal("8.00", titlebar.Depth);

                // A replay in the second area, made active: it has no B mode image (nothing decodes it here), so no depth.
                manager.ScanImage.CurrentVisuals[ReferenceAreaEnum.B] = manager.ScanImage.CreateReplayVisual();
                manager.ScanImage.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Dual, ReferenceAreaEnum.B);
                Assert.Equal(string.Empty, titlebar.Depth);
                // The live image made active again: its depth, and it follows it.
                manager.ScanImage.ActiveImageArea = ReferenceAreaEnum.A;
                Assert.Equal("8.00", titlebar.Depth);
                live.Tissue.Parameters.TryGetItem(RecordParams.Depth).SetFromString("12");
                Assert.Equal("12.00", titlebar.Depth);
            }
        }
    }
}
