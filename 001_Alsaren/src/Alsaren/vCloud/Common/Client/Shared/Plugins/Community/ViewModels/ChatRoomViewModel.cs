using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// The live talk (audio or video call) the chat pages show: one room for every chat table
    /// (<see cref="ChatTablePageViewModel.ChatRoomViewModel"/>), with the terminal's live, the
    /// members' lives and the talking tools. The talk itself is the live chat manager's.
    /// </summary>
    public class ChatRoomViewModel : ViewModel
    {
        private ViewModel _selectedLvie;
        private bool _isAppointment;

        public ChatRoomViewModel()
        {
            IsVisible = false;
            CloseCommand = new RelayCommand(OnClose);
        }

        /// <summary>
        /// Raised with true when the room's members have been loaded.
        /// </summary>
        public event EventHandler<bool> LoadEndChanged;

        /// <summary>
        /// The terminal's live in the room (a terminal member), if a terminal takes part.
        /// </summary>
        public ViewModel ChatTeminalLiveViewModel { get; set; }

        /// <summary>
        /// The live shown large.
        /// </summary>
        public ViewModel SelectedLvie
        {
            get { return _selectedLvie; }
            set
            {
                if (_selectedLvie != value)
                {
                    _selectedLvie = value;
                    OnPropertyChanged(() => SelectedLvie);
                }
            }
        }

        /// <summary>
        /// True for the room of a consultation appointment.
        /// </summary>
        public bool IsAppointment
        {
            get { return _isAppointment; }
            set
            {
                if (_isAppointment != value)
                {
                    _isAppointment = value;
                    OnPropertyChanged(() => IsAppointment);
                }
            }
        }

        /// <summary>
        /// The talking tools show while a live talk is under way.
        /// </summary>
        public bool IsVisibleTalkingTool => AppManager.Instance.GetManager<IChatLiveManager>().IsChatting;

        /// <summary>
        /// The kind of the live talk under way.
        /// </summary>
        public LiveTalkingMode LiveTalkingMode =>
            AppManager.Instance.GetManager<IChatLiveManager>().CurrentChatInfo?.ChatMode ?? LiveTalkingMode.Normal;

        /// <summary>
        /// Hangs up: the talk ends and the room hides.
        /// </summary>
        public ICommand CloseCommand { get; }

        public void SetSelectedLiveVisibleStatus(bool isVisible)
        {
            if (SelectedLvie != null)
            {
                SelectedLvie.IsVisible = isVisible;
            }
        }

        private void OnClose(object parameter)
        {
            AppManager.Instance.GetManager<IChatLiveManager>().Recipient.End();
            SelectedLvie = null;
            IsVisible = false;
            OnPropertyChanged(() => IsVisibleTalkingTool);
        }
    }
}
