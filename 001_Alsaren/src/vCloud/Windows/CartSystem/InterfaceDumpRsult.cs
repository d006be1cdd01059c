/*
 * Data shapes for reading a JSON-RPC reply with Newtonsoft.Json. RouteResult holds the protocol
 * version, the message id and an untyped result array. ResultInfo, RouterInterfaceInfo and
 * AddressInfo map a list under the JSON key "interface" to entries that each carry a name, an up
 * flag, and IPv4 address and mask pairs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace vCloud.Windows.CartSystem
{
    public class RouteResult
    {
        /// <summary>
        ///  JSON-RPC protocol version
        /// </summary>
        public string jsonrpc { get; set; }

        /// <summary>
        /// Message ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Result object
        /// </summary>
        public object[] result { get; set; }
    }

    public class ResultInfo
    {
        [JsonProperty("interface")]
        public IList<RouterInterfaceInfo> InterfaceInfos { get; set; }
    }

    public class RouterInterfaceInfo
    {
        [JsonProperty("interface")]
        public string Name { get; set; }

        [JsonProperty("up")]
        public bool Up { get; set; }

        /// <summary>
        /// Each interface can list several IPv4 address and mask pairs under the key
        /// "ipv4-address".
        /// </summary>
        [JsonProperty("ipv4-address")]
        public AddressInfo[] Address { get; set; }
    }

    public class AddressInfo
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("mask")]
        public string Mask { get; set; }
    }
}
