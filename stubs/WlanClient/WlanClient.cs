// Stand-in for the managed Native Wifi wrapper's client (WlanClient). The wireless adapters and
// the WLAN service are devices of the machine the workstation runs on: this stand-in reaches no
// WLAN service, so it lists no wireless interface and raises no notification.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

public class WlanClient
{
    public delegate void WlanNotificationEventHandler(WlanWin32Apis.WlanNotificationData notifyData);

    public delegate void WlanConnectionNotificationEventHandler(WlanWin32Apis.WlanNotificationData notifyData, WlanWin32Apis.WlanConnectionNotificationData connNotifyData);

    public delegate void WlanReasonNotificationEventHandler(WlanWin32Apis.WlanNotificationData notifyData, WlanWin32Apis.WlanReasonCode reasonCode);

    public event WlanNotificationEventHandler WlanInterfaceChangedNotification;

    public WlanClient()
    {
        Interfaces = new WlanInterface[0];
    }

    public WlanInterface[] Interfaces { get; private set; }

    /// <summary>
    /// The SSID's bytes as text (it holds SSIDLength of them).
    /// </summary>
    public static string GetStringForSSID(WlanWin32Apis.Dot11Ssid ssid)
    {
        return ssid.SSID == null ? string.Empty : Encoding.ASCII.GetString(ssid.SSID, 0, (int)Math.Min(ssid.SSIDLength, (uint)ssid.SSID.Length));
    }

    /// <summary>
    /// One wireless adapter; without a WLAN service it stays disconnected, sees no network and
    /// holds no profile, and every request fails.
    /// </summary>
    public class WlanInterface
    {
        public event WlanNotificationEventHandler WlanNotification;

        public event WlanConnectionNotificationEventHandler WlanConnectionNotification;

        public event WlanReasonNotificationEventHandler WlanReasonNotification;

        internal WlanInterface(NetworkInterface networkInterface)
        {
            NetworkInterface = networkInterface;
            Guid = new Guid(networkInterface.Id);
        }

        public NetworkInterface NetworkInterface { get; private set; }

        public Guid Guid { get; private set; }

        public WlanWin32Apis.WlanInterfaceState InterfaceState
        {
            get { return WlanWin32Apis.WlanInterfaceState.Disconnected; }
        }

        public void Scan()
        {
        }

        public WlanWin32Apis.WlanAvailableNetwork[] GetAvailableNetworkList(WlanWin32Apis.WlanGetAvailableNetworkFlags flags)
        {
            return new WlanWin32Apis.WlanAvailableNetwork[0];
        }

        public WlanWin32Apis.WlanConnectionAttributes GetCurrentConnection()
        {
            // No WLAN service: no connection, so no profile name.
            return default(WlanWin32Apis.WlanConnectionAttributes);
        }

        public WlanWin32Apis.WlanProfileInfo[] GetProfiles()
        {
            return new WlanWin32Apis.WlanProfileInfo[0];
        }

        public WlanWin32Apis.WlanReasonCode SetProfile(WlanWin32Apis.WlanProfileFlags flags, string profileXml, bool overwrite)
        {
            return WlanWin32Apis.WlanReasonCode.Unknown;
        }

        public void DeleteProfile(string profileName)
        {
        }

        public WlanWin32Apis.WlanResult Connect(WlanWin32Apis.WlanConnectionMode connectionMode, WlanWin32Apis.Dot11BssType bssType, string profile)
        {
            return WlanWin32Apis.WlanReasonCode.Unknown;
        }

        public WlanWin32Apis.WlanResult DisConnect()
        {
            return WlanWin32Apis.WlanReasonCode.Unknown;
        }
    }
}
