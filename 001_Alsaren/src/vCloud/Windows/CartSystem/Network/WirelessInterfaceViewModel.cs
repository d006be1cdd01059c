/*
 * Extends the adapter view model with a list of available wireless networks for that adapter.
 */
using System;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;

namespace vCloud.Windows.CartSystem.Network
{
    public class WirelessInterfaceViewModel : NetworkInterfaceViewModel
    {
        public const string ParameterKeyWirelessNetwork = "WirelessNetwork";

        private readonly WirelessInterfaceInfo _wirelessInterfaceInfo;
        public WirelessChoicesViewModel WirelessChoices { get; private set; }

        public WirelessInterfaceViewModel(NetworkInterfaceInfo info) : base(info)
        {
            // Only a WirelessInterfaceInfo is accepted. Any other info makes this constructor
            // throw after the base constructor has already run.
            _wirelessInterfaceInfo = info as WirelessInterfaceInfo;

            if (_wirelessInterfaceInfo == null)
            {
                throw new ArgumentNullException("_wirelessInterfaceInfo");
            }

            WirelessChoices = new WirelessChoicesViewModel(ParameterKeyWirelessNetwork, _wirelessInterfaceInfo, _wirelessInterfaceInfo.WirelessNetworks);
        }

        /// <summary>
        /// Base handlers are detached first, and then the wireless list releases its own
        /// subscription and entries.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            WirelessChoices.Dispose();
        }
    }
}
