using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The licence manager on a workstation with its settings (bin, ..\etc\Setup) and no dongle;
    /// FactoryDebug/ReadDongle keeps its default.
    /// </summary>
    [Collection("Foundation statics")]
    public class LicenseManagerTests
    {
        [Fact]
        public void WithoutADongleTheProductAndEveryLicenceAreRefused()
        {
            using (var settings = new ModelSettings())
            {
                settings.Write(Path.Combine("etc", "Setup", "Product.ini"), "[Product]\nAlsarenProduct = G60\nMarket = China\n");
                var bin = Path.Combine(settings.Root, "bin");
                Directory.CreateDirectory(bin);
                var manager = new ProductManagerImpl(new ResourceManagerImpl(bin), bin);

                Assert.False(manager.ValidateProduct());

                string features;
                Assert.False(manager.VerifyLicense("0123-4567-89AB-CDEF", out features));
                Assert.Equal(string.Empty, features);

                List<string> expired;
                Assert.False(manager.HormReValidateProduct(out expired));
                Assert.False(manager.DemoMode);
                Assert.Equal(0, manager.DemoLeftDays);
                Assert.False(manager.MachineTrialExpired);
            }
        }
    }
}
