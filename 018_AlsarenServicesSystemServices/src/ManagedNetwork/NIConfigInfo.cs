/*
 * Holds one network interface's MAC, IP, mask and gateway as strings, built either from four
 * separate values or from one comma-separated string. ToString writes the same comma-separated
 * order back, so its output parses again through the string constructor as long as no field itself
 * contains a comma.
 */
using System;


namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    public class NIConfigInfo
    {
        /// <summary>
        /// Gets or sets the mac address.
        /// </summary>
        public string MacAddress { get; private set; }

        /// <summary>
        /// Gets or sets the Ip address.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets or sets the mask.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// Gets or sets the getway.
        /// </summary>
        public string Getway { get; set; }

        public NIConfigInfo(string configString)
        {
            if (string.IsNullOrEmpty(configString))
            {
                throw new ArgumentNullException("Config string");
            }
            string[] strArr = configString.Split(',');
            // Exactly four fields are required: "mac,ip,mask" has three and throws, while
            // "mac,,mask,gw" passes with an empty IpAddress.
            if (strArr.Length != 4)
            {
                throw new ArgumentException("Invalid config string");
            }

            MacAddress = strArr[0];
            IpAddress = strArr[1];
            Mask = strArr[2];
            Getway = strArr[3];
        }

        public NIConfigInfo(string macAddress, string ipAddress, string mask, string gateway)
        {
            // Only the MAC is checked; IP, mask and gateway may be null, and string.Format renders
            // null fields in ToString as empty text.
            if (string.IsNullOrEmpty(macAddress))
            {
                throw new ArgumentNullException("macAddress");
            }

            MacAddress = macAddress;
            IpAddress = ipAddress;
            Mask = mask;
            Getway = gateway;
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", MacAddress, IpAddress, Mask, Getway);
        }
    }
}
