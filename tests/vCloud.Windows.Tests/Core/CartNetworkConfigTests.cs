using System;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    // The cart system keeps each adapter's static settings as "mac,ip,mask,gateway,dns1,dns2".
    public class CartNetworkConfigTests
    {
        [Fact]
        public void SavedAdapterSettingsAreParsedAndWrittenBackAlike()
        {
            var config = new NIConfigInfo("00-1A-2B-3C-4D-5E,192.168.10.2,255.255.255.0,192.168.10.1,8.8.8.8,8.8.4.4");

            Assert.Equal("00-1A-2B-3C-4D-5E", config.MacAddress);
            Assert.Equal("192.168.10.2", config.IpAddress);
            Assert.Equal("255.255.255.0", config.Mask);
            Assert.Equal("192.168.10.1", config.Getway);
            Assert.Equal("8.8.8.8", config.PreferredDNSServer);
            Assert.Equal("8.8.4.4", config.StandbyDNSServer);
            Assert.Equal("00-1A-2B-3C-4D-5E,192.168.10.2,255.255.255.0,192.168.10.1,8.8.8.8,8.8.4.4", config.ToString());
        }

        [Fact]
        public void ShortOrEmptyEntriesGiveNoSettings()
        {
            var withoutDns = new NIConfigInfo("mac,10.0.0.2,255.0.0.0,10.0.0.1");
            Assert.Null(withoutDns.PreferredDNSServer);
            Assert.Equal("mac,10.0.0.2,255.0.0.0,10.0.0.1,,", withoutDns.ToString());
            Assert.Equal(string.Empty, new NIConfigInfo(withoutDns.ToString()).StandbyDNSServer);

            Assert.Null(new NIConfigInfo("mac,10.0.0.2,255.0.0.0").IpAddress);
            Assert.Throws<ArgumentNullException>(() => new NIConfigInfo(string.Empty));
        }
    }
}
