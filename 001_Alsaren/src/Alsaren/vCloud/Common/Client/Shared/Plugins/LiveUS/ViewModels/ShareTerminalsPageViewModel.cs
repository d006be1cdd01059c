/*
 * Specialises the share picker to send one terminal's live video to the chosen contacts and
 * groups. The constructor captures the terminal's model, display name and Id. Send passes each
 * selected address, together with the leave message, that Id and the display name, to the LiveUS
 * manager and then closes the page.
 */
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    public class ShareTerminalsPageViewModel : ShareBasePageViewModel, IShareTerminalsPageViewModel
    {
        #region Fields

        private readonly ILiveUSManager _liveUsManager;
        private readonly IUIManager _uIManager;
        private readonly string _currentTerminalId;

        private string _terminalMode;
        private string _terminalDescription;

        #endregion

        public string TerminalMode
        {
            get { return _terminalMode; }
            set
            {
                _terminalMode = value;
                OnPropertyChanged(() => TerminalMode);
            }
        }

        public string TerminalDescription
        {
            get { return _terminalDescription; }
            set
            {
                _terminalDescription = value;
                OnPropertyChanged(() => TerminalDescription);
            }
        }

        /// <summary>
        /// The base constructor has already built the address list by the time these run; the
        /// captured Id and description are only read when Send runs.
        /// </summary>
        public ShareTerminalsPageViewModel(TerminalInfo currentTerminalInfo)
        {
            TerminalMode = currentTerminalInfo.Model;
            TerminalDescription = currentTerminalInfo.TerminalDisplayName;
            _currentTerminalId = currentTerminalInfo.Id;
            IsDeleteStatus = false;
            _liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _uIManager = AppManager.Instance.GetManager<IUIManager>();
        }

        #region Protected

        /// <summary>
        /// Replaces the base busy flag entirely and makes one share call per selected entry, for
        /// users and groups alike; null entries and any other address type are skipped.
        /// </summary>
        protected override void OnExecuteSend(object o)
        {
            if (CheckedAddresses.Any())
            {
                foreach (var address in CheckedAddresses)
                {
                    if (address != null)
                    {
                        UserAddressViewModel userAddressViewModel;
                        GroupAddressViewModel groupAddressViewModel;

                        switch (address)
                        {
                            case UserAddressViewModel _:
                                userAddressViewModel = (UserAddressViewModel)address;
                                // Reads the backing field, so whatever TerminalDescription holds
                                // at send time is what gets shared.
                                _liveUsManager.ShareTerminalVideo(userAddressViewModel.Address, LeaveMessage, _currentTerminalId, _terminalDescription);
                                break;
                            case GroupAddressViewModel _:
                                groupAddressViewModel = (GroupAddressViewModel)address;
                                _liveUsManager.ShareTerminalVideo(groupAddressViewModel.Address, LeaveMessage, _currentTerminalId, _terminalDescription);
                                break;
                        }
                    }
                }
            }
            // Runs whether or not anything was selected, so Send always ends the page.
            OnClosedRequest();
        }

        #endregion
    }
}
