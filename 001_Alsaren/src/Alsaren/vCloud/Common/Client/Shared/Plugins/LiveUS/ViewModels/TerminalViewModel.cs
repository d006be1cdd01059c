/*
 * Holds the display state of one terminal built from a TerminalInfo: its online flag, model,
 * display name and avatar image, each setter raising a property change notification. The
 * constructor subscribes to the account manager's cover-changed event and starts loading the
 * avatar, either a default image or a cover fetched by file token. Later cover events for the same
 * terminal id replace the avatar. Two commands open pages: play opens a live page only while the
 * terminal is online, and share opens a share page. Dispose removes the event subscription, so the
 * instance keeps receiving cover events until it is disposed.
 */
using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.Interfaces;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    public class TerminalViewModel : ViewModel
    {
        #region Internal Properties

        private readonly IUIManager _uiManager;
        private readonly IAccountManager _accountManager;
        /// <summary>
        /// Copied from terminalInfo.Id at construction; used to filter cover events and exposed
        /// through Id.
        /// </summary>
        private readonly string _terminalId;

        #endregion

        #region Private Properties

        private bool _isTerminalOnline;
        private byte[] _terminalAvatar;
        private string _terminalModel;
        private string _terminalDisplayName;

        #endregion

        #region Public Properties

        public TerminalInfo CurrentTerminalInfo { get; }
        /// <summary>
        /// Fixed at construction; TerminalsBaseViewModel always passes false.
        /// </summary>
        public bool DisplayMenu { get; }
        public bool IsTerminalOnline
        {
            get { return _isTerminalOnline; }
            set
            {
                _isTerminalOnline = value;
                OnPropertyChanged(() => IsTerminalOnline);
            }
        }
        public byte[] TerminalAvatar
        {
            get { return _terminalAvatar; }
            set
            {
                _terminalAvatar = value;
                OnPropertyChanged(() => TerminalAvatar);
            }
        }
        public string TerminalModel
        {
            get { return _terminalModel; }
            set
            {
                _terminalModel = value;
                OnPropertyChanged(() => TerminalModel);
            }
        }

        /// <summary>
        /// Formatted from _terminalModel on every get and raises no notification of its own.
        /// </summary>
        public string TerminalModelPC
        {
            get => string.Format(TranslateHelper.Translate("ModelFormat"), _terminalModel);
        }
        
        public string TerminalDisplayName
        {
            get { return _terminalDisplayName; }
            set
            {
                _terminalDisplayName = value;
                OnPropertyChanged(nameof(TerminalDisplayName));
            }
        }

        /// <summary>
        /// Built from name and model on each get, with no notification of its own; for example,
        /// name "Bay 2" and model "M7" give "Bay 2 (M7)", a name alone gives the name, and neither
        /// gives an empty string.
        /// </summary>
        public string TerminalDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(_terminalDisplayName) && !string.IsNullOrEmpty(_terminalModel))
                {
                    return $"{_terminalDisplayName} ({_terminalModel})";
                }
                else if (!string.IsNullOrEmpty(_terminalDisplayName))
                {
                    return _terminalDisplayName;
                }
                else if (!string.IsNullOrEmpty(_terminalModel))
                {
                    return _terminalModel;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        #endregion

        #region Public ICommands

        public ICommand ShareVideoCommand { get; }
        public ICommand PlayVideoCommand { get; }

        #endregion
        
        public string Id => _terminalId;

        public TerminalViewModel(TerminalInfo terminalInfo, bool displayMenu)
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            // Removed again in Dispose.
            _accountManager.TermianlCoverChanged += OnTermianlCoverChanged;

            _terminalId = terminalInfo.Id;
            CurrentTerminalInfo = terminalInfo;
            DisplayMenu = displayMenu;
            // These setters raise PropertyChanged during construction, before any view has bound.
            IsTerminalOnline = terminalInfo.IsOnline;
            TerminalModel = terminalInfo.Model;
            TerminalDisplayName = terminalInfo.TerminalDisplayName;

            // Not awaited, so when a file token is present the constructor returns with
            // TerminalAvatar still null and the cover arrives later.
            SetTerminalAvatar(terminalInfo);

            PlayVideoCommand = new RelayCommand(PlayVideo);
            ShareVideoCommand = new RelayCommand(ShareVideo);
        }

        private void OnTermianlCoverChanged(object sender, TerminalCoverIamgeChangedArgs e)
        {
            // Cover events for other terminals are ignored.
            if (_terminalId == e.TerminalId)
            {
                foreach (var item in e.Items)
                {
                    // Only the first Small image is taken; if no item is Small, the avatar is left
                    // unchanged.
                    if (item.IamgeType == CoverIamgeType.Small)
                    {
                        TerminalAvatar = item.ImageData;
                        break;
                    }
                }
            }
        }

        private async void SetTerminalAvatar(TerminalInfo terminalInfo)
        {
            // A null, empty or whitespace token loads the default avatar synchronously.
            if (string.IsNullOrWhiteSpace(terminalInfo.FileToken))
            {
                TerminalAvatar = LoadImageHelper.LoadDefaultTerminalAvatar();
            }
            else
            {
                var liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
                // The fetched cover replaces the avatar once the call completes.
                TerminalAvatar = await liveUsManager.GetCoverImage(terminalInfo.FileToken, true);
            }
        }

        private async void PlayVideo()
        {
            // When the terminal is offline, the command does nothing.
            if (IsTerminalOnline)
            {
                // isPcStyle is true only when the platform reports OSType.PC, and it is passed on
                // to ShowPageAsync.
                var isPcStyle = AppManager.Instance.GetManager<IPlatformManager>().OSType == Common.Interfaces.OSType.PC;
                await _uiManager.ShowPageAsync<ITerminalVideoPageViewModel>(
                    new LivePageViewModel(CurrentTerminalInfo.Id, TerminalDisplayName), isPcStyle, true);
            }
        }

        private async void ShareVideo()
        {
            // Shares the TerminalInfo captured at construction.
            await _uiManager.ShowPageAsync<IShareTerminalsPageViewModel>(
                new ShareTerminalsPageViewModel(CurrentTerminalInfo), false, false);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribes after base.Dispose has run.
            _accountManager.TermianlCoverChanged -= OnTermianlCoverChanged;
        }
    }
}
