using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The probe manager's slots from the workstation's start with the shipped settings: the probe the acquisition
    /// stand-in plugs into the first port offers the applications of its categories only.
    /// </summary>
    [Collection("Foundation statics")]
    public class ProbeSelectionTests
    {
        [Fact]
        public void AnApplicationTheProbeDoesNotOfferIsRefused()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var manager = ServiceManager.Instance.GetService<IProbeManager>();
                ((IPostInitialize)manager).PostInitialize();
                var slot = manager.ProbeSlots[0];
                var offered = slot.CategoryInfos.SelectMany(x => x.Applications).Select(x => x.Id).ToList();
                var application = slot.Application.Id;
                var other = manager.PreApplicationCategoryInfos.SelectMany(x => x.Applications).First(x => !offered.Contains(x.Id));

                slot.Application = other;

                Assert.Equal(application, slot.Application.Id);
                Assert.Null(slot.ConnectedProbe.TypeInfo.PreferredApplication);
            }
        }
    }
}
