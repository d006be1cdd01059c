using System;
using Alsaren.Services.SystemServices.ManagedNetwork;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    public class NetworkConfigTests
    {
        [Fact]
        public void AStoredAdapterEntryGivesItsAddressesAndIsWrittenBackTheSame()
        {
            var entry = new NIConfigInfo("00155D012A0B,192.0.2.20,255.255.255.0,192.0.2.1");

            Assert.Equal("00155D012A0B", entry.MacAddress);
            Assert.Equal("192.0.2.20", entry.IpAddress);
            Assert.Equal("255.255.255.0", entry.Mask);
            Assert.Equal("192.0.2.1", entry.Getway);
            Assert.Equal("00155D012A0B,192.0.2.20,255.255.255.0,192.0.2.1", entry.ToString());
            Assert.Equal("00155D012A0B,,,", new NIConfigInfo("00155D012A0B", null, null, null).ToString());
        }

        [Fact]
        public void EntriesWithoutFourFieldsOrAnAddressAreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new NIConfigInfo(string.Empty));
            Assert.Throws<ArgumentException>(() => new NIConfigInfo("00155D012A0B,192.0.2.20,255.255.255.0"));
            Assert.Throws<ArgumentException>(() => new NIConfigInfo("00155D012A0B,192.0.2.20,255.255.255.0,192.0.2.1,x"));
            Assert.Throws<ArgumentNullException>(() => new NIConfigInfo(null, "192.0.2.20", "255.255.255.0", "192.0.2.1"));
        }
    }
}
