/*
 * Holds one entry of the wireless network list: display name, SSID, link quality, security flag
 * and connection status. It also keeps the native interface used to manage the WLAN profile stored
 * under its SSID. SetNetworkProfile writes an open or WPA2-PSK profile, IsExistProfileInfo checks
 * whether one exists and DeleteNetworkProfile removes it. Profile and connection changes are
 * reported through two public handler fields, and an entry named "Others" is a placeholder with an
 * empty SSID.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    public class WirelessNetwork
    {
        private bool _isSecurityEnabled;

        private readonly WlanClient.WlanInterface _wlanInterface = null;

        private OperationStatus _connectionStatus;

#pragma warning disable 67

        public EventHandler WirelessNetworkProfileChanged = null;

        public EventHandler WirelessNetworkConnectionChanged = null;

#pragma warning restore 67

        public WirelessNetwork(WlanClient.WlanInterface wlanInterface, string name, double linkQuality = 0, bool securityEnabled = false)
        {
            // Wlan Data
            _wlanInterface = wlanInterface;

            // ViewModel for UI updating
            Name = name;
            // SSID starts equal to Name and is cleared for the Others placeholder, which then
            // fails SetNetworkProfile's empty check.
            SSID = name;
            LinkQuality = linkQuality;
            IsSecurityEnabled = securityEnabled;
            ConnectionStatus = OperationStatus.Disconnected;
            IsOthers = false;

            if (Name == WirelessInterfaceInfo.NetworkOthers)
            {
                SSID = string.Empty;
                IsOthers = true;
            }
        }


        public string Name { get; private set; }


        public string SSID { get; set; }

        public bool IsSecurityEnabled
        {
            get { return _isSecurityEnabled; }
            private set
            {
                if (_isSecurityEnabled != value)
                {
                    _isSecurityEnabled = value;
                }
            }
        }

        public double LinkQuality { get; private set; }

        /// <summary>
        /// Queries the interface's profile list on every read. FirstOrDefault on the struct array
        /// gives a null profileName when no profile matches the SSID; errors and a missing
        /// interface both give false.
        /// </summary>
        public bool IsExistProfileInfo
        {
            get
            {
                if (_wlanInterface != null)
                {
                    try
                    {
                        WlanWin32Apis.WlanProfileInfo[] wlanProfileInfos = _wlanInterface.GetProfiles();
                        WlanWin32Apis.WlanProfileInfo wlanProfileInfo = wlanProfileInfos.FirstOrDefault(x => x.profileName == SSID);
                        return wlanProfileInfo.profileName != null;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("WirelessNetwork set profiles error, {0}", ex.Message);
                    }    
                }
                return false;
            }
        }

        /// <summary>
        /// Raises WirelessNetworkConnectionChanged only when the value actually changes.
        /// WirelessInterfaceInfo resets all entries to Disconnected on each status update, so an
        /// entry that stays connected raises the event twice per update.
        /// </summary>
        public OperationStatus ConnectionStatus
        {
            get { return _connectionStatus; }
            set
            {
                if (_connectionStatus != value)
                {
                    _connectionStatus = value;
                    OnIsConnectionChanged();
                }
            }
        }

        public bool IsOthers { get; private set; }


        /// <summary>
        /// Updates the values silently; neither handler is raised.
        /// </summary>
        public void UpdatePropeties(bool securityEnabled, double linkQuality)
        {
            IsSecurityEnabled = securityEnabled;
            LinkQuality = linkQuality;
        }

        /// <summary>
        /// Builds a profile named after the SSID, applies it for all users and raises the profile
        /// event only on success. The SSID element holds the SSID's UTF-8 bytes re-read in the
        /// system default code page, which leaves ASCII names unchanged. An empty password gives an
        /// open profile without encryption. Any other password gives a non-broadcast WPA2-PSK
        /// profile with AES, storing the passphrase as unprotected key material.
        /// SecurityElement.Escape turns XML special characters into entities, so "A&amp;B" is
        /// written as "A&amp;amp;B".
        /// </summary>
        public bool SetNetworkProfile(string password)
        {
            if (string.IsNullOrEmpty(SSID)) return false;
            try
            {
                var chars = SSID.ToCharArray();
                var bytes = Encoding.UTF8.GetBytes(chars);
                string convertedSsid = Encoding.Default.GetString(bytes);
                string profileXml;
                if (string.IsNullOrEmpty(password))
                {
                    profileXml =
                string.Format(
                    "<?xml version=\"1.0\"?><WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\"><name>{0}</name><SSIDConfig><SSID><name>{1}</name></SSID></SSIDConfig><connectionType>ESS</connectionType><connectionMode>auto</connectionMode><MSM><security><authEncryption><authentication>open</authentication><encryption>none</encryption><useOneX>false</useOneX></authEncryption></security></MSM></WLANProfile>",
                    SecurityElement.Escape(SSID), SecurityElement.Escape(convertedSsid));
                }
                else
                {
                    profileXml =
                               string.Format("<?xml version=\"1.0\"?><WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\"><name>{0}</name><SSIDConfig><SSID><name>{1}</name></SSID><nonBroadcast>true</nonBroadcast></SSIDConfig><connectionType>ESS</connectionType><connectionMode>auto</connectionMode><MSM><security><authEncryption><authentication>WPA2PSK</authentication><encryption>AES</encryption><useOneX>false</useOneX></authEncryption><sharedKey><keyType>passPhrase</keyType><protected>false</protected><keyMaterial>{2}</keyMaterial></sharedKey></security></MSM></WLANProfile>",
                                             SecurityElement.Escape(SSID), SecurityElement.Escape(convertedSsid), SecurityElement.Escape(password));
                }
                if (_wlanInterface.SetProfile(WlanWin32Apis.WlanProfileFlags.AllUser, profileXml, true) == WlanWin32Apis.WlanReasonCode.Success)
                {
                    
                    OnWirelessNetworkProfileChanged();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("WirelessNetwork: Set Network Profile Failed, caused by {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes the profile only if one named after the SSID exists, but raises the profile
        /// event in either case; errors are logged.
        /// </summary>
        public void DeleteNetworkProfile()
        {
            try
            {
                if(IsExistProfileInfo)
                {
                    _wlanInterface.DeleteProfile(SSID);
                }
                OnWirelessNetworkProfileChanged();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("WirelessNetwork: Error happens when delete network profile, Caused by {0}", ex.Message);
            }
        }

        private void OnWirelessNetworkProfileChanged()
        {
            var handler = WirelessNetworkProfileChanged;
            if (null != handler) handler(this, EventArgs.Empty);
        }

        private void OnIsConnectionChanged()
        {
            var handler = WirelessNetworkConnectionChanged;
            if (null != handler) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lets outside code raise the profile event without changing anything.
        /// </summary>
        public void RaiseWirelessNetworkProfileChanged()
        {
            OnWirelessNetworkProfileChanged();
        }
    }
}
