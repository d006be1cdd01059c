/*
 * Holds one adapter's IP settings as strings and converts them to and from a single
 * comma-separated line in the order MAC, IP, mask, Getway, preferred DNS, standby DNS. ToString
 * writes that order and the string constructor reads it back.
 */
using System;

namespace vCloud.Windows.CartSystem.Network.ManagedNetwork
{
    public class NIConfigInfo
    {
        public string MacAddress { get; private set; }

        public string IpAddress { get; set; }

        public string Mask { get; set; }

        public String Getway { get; set; }

        public String PreferredDNSServer { get; set; }

        public String StandbyDNSServer { get; set; }

        public NIConfigInfo(string configString)
        {
            if (String.IsNullOrEmpty(configString))
            {
                // An empty string is rejected with ArgumentNullException just like null.
                throw new ArgumentNullException("Config string");
            }

            var configs = configString.Split(',');
            // With fewer than four fields nothing is assigned, so every property, MacAddress
            // included, stays null.
            if (configs.Length >= 4)
            {
                MacAddress = configs[0];
                IpAddress = configs[1];
                Mask = configs[2];
                Getway = configs[3];

                if (configs.Length >= 5)
                {
                    PreferredDNSServer = configs[4];

                    // Only exactly six fields fill the standby server, and seven or more leave it
                    // null; for example "m,i,s,g,d" sets five properties.
                    if (configs.Length == 6)
                    {
                        StandbyDNSServer = configs[5];
                    }
                }
            }
        }

        public NIConfigInfo(
            string macAddress,
            string ipAddress,
            string mask,
            string gateway,
            string preferredDnsServer,
            string standbyDnsServer)
        {
            if (String.IsNullOrEmpty(macAddress))
            {
                throw new ArgumentNullException(nameof(macAddress));
            }

            MacAddress = macAddress;
            IpAddress = ipAddress;
            Mask = mask;
            Getway = gateway;
            PreferredDNSServer = preferredDnsServer;
            StandbyDNSServer = standbyDnsServer;
        }

        public override string ToString()
        {
            // Null properties become empty text, so a missing DNS value yields adjacent commas,
            // which the string constructor reads back as empty strings rather than null.
            return MacAddress + "," + IpAddress + "," + Mask + "," + Getway + "," + PreferredDNSServer + "," +
                   StandbyDNSServer;
        }
    }
}
