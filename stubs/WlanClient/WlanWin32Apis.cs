// Stand-in for the managed Native Wifi wrapper's data types (WlanWin32Apis): the notification,
// connection, network and profile records and codes the workstation's wireless code reads.
using System;

public static class WlanWin32Apis
{
    public enum WlanNotificationSource
    {
        None = 0,
        ACM = 0x00000008,
        MSM = 0x00000010,
    }

    public enum WlanNotificationCodeAcm
    {
        ScanComplete = 7,
        ScanFail = 8,
        ConnectionStart = 9,
        ConnectionComplete = 10,
        Disconnecting = 20,
        Disconnected = 21,
        InterfaceArrival = 13,
        InterfaceRemoval = 14,
        // The cloud client's names: the connection start and completion, the scan list refresh
        // (26), and the IHV's connected notice after the API's own codes.
        Connecting = ConnectionStart,
        Connected = ConnectionComplete,
        ScanList = 26,
        IhvConnected = 27,
    }

    public enum WlanNotificationCodeMsm
    {
        Associating = 1,
        Connected = 6,
        Disconnected = 10,
        SignalQuality = 12,
    }

    public enum WlanReasonCode
    {
        Success = 0,
        /// <summary>The wireless service cannot be reached (the stand-in's answer).</summary>
        Unknown = 0x00010001,
    }

    /// <summary>
    /// The result of a connect or disconnect: its reason code, which callers read as the code or
    /// as its number (0 for success).
    /// </summary>
    public struct WlanResult
    {
        private readonly WlanReasonCode _code;

        private WlanResult(WlanReasonCode code)
        {
            _code = code;
        }

        public static implicit operator WlanResult(WlanReasonCode code) => new WlanResult(code);

        public static implicit operator WlanReasonCode(WlanResult result) => result._code;

        public static implicit operator int(WlanResult result) => (int)result._code;
    }

    public enum WlanInterfaceState
    {
        NotReady = 0,
        Connected = 1,
        Disconnected = 4,
    }

    public enum WlanConnectionMode
    {
        Profile = 0,
    }

    public enum Dot11BssType
    {
        Any = 3,
    }

    [Flags]
    public enum WlanGetAvailableNetworkFlags
    {
        IncludeAllAdhocProfiles = 0x00000001,
    }

    [Flags]
    public enum WlanProfileFlags
    {
        AllUser = 0,
    }

    public struct WlanNotificationData
    {
        public WlanNotificationSource notificationSource;
        public int notificationCode;
        public Guid interfaceGuid;
    }

    public struct WlanConnectionNotificationData
    {
        public WlanConnectionMode wlanConnectionMode;
        public string profileName;
        public Dot11Ssid dot11Ssid;
        public WlanReasonCode wlanReasonCode;
    }

    public struct Dot11Ssid
    {
        public uint SSIDLength;
        public byte[] SSID;
    }

    public struct WlanAvailableNetwork
    {
        public string profileName;
        public Dot11Ssid dot11Ssid;
        public bool networkConnectable;
        public uint wlanSignalQuality;
        public bool securityEnabled;
    }

    public struct WlanAssociationAttributes
    {
        public Dot11Ssid dot11Ssid;
        public uint wlanSignalQuality;
    }

    public struct WlanSecurityAttributes
    {
        public bool securityEnabled;
    }

    public struct WlanConnectionAttributes
    {
        public WlanInterfaceState isState;
        public WlanConnectionMode wlanConnectionMode;
        public string profileName;
        public WlanAssociationAttributes wlanAssociationAttributes;
        public WlanSecurityAttributes wlanSecurityAttributes;
    }

    public struct WlanProfileInfo
    {
        public string profileName;
    }
}
