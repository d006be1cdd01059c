/*
 * Page view model showing an existing terminal's model, display name, organization and small cover
 * image. The constructor copies the fields from the TerminalInfo and starts loading both cover
 * sizes by file token without waiting. ChangeCoverCommand opens the alter page with the original
 * image and this terminal's id. Cover updates arrive through TermianlCoverChanged, and Dispose
 * unsubscribes.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    class TerminalInfoPageViewModel : BasePageViewModel, ITerminalInfoPageViewModel
    {
        #region Fields
        private readonly IAccountManager _accounterManager;
        private string _terminalModel;
        private string _terminalInfo;
        private string _organizationInfo;
        /// <summary>
        /// The displayed cover. If the fetch returns no bytes, it falls back to the default avatar.
        /// </summary>
        private byte[] _smallCoverData;
        /// <summary>
        /// Handed to the alter page. If the fetch returns no bytes, it falls back to the small
        /// cover.
        /// </summary>
        private byte[] _originalCoverData;

        private string _terminalId;
        #endregion

        #region Properties
        public string TerminalModel
        {
            get { return _terminalModel; }
            set
            {
                if (_terminalModel != value)
                {
                    _terminalModel = value;
                    OnPropertyChanged("TerminalModel");
                }
            }
        }

        public string TerminalInfo
        {
            get { return _terminalInfo; }
            set
            {
                if (_terminalInfo != value)
                {
                    _terminalInfo = value;
                    OnPropertyChanged("TerminalInfo");
                }
            }
        }


        public string OrganizationInfo
        {
            get { return _organizationInfo; }
            set
            {
                if (_organizationInfo != value)
                {
                    _organizationInfo = value;
                    OnPropertyChanged("OrganizationInfo");
                }
            }
        }

        public byte[] SmallCoverData
        {
            get { return _smallCoverData; }
            set
            {
                if (_smallCoverData != value)
                {
                    _smallCoverData = value;
                    OnPropertyChanged("SmallCoverData");
                }
            }
        }

        public ButtonCommand ChangeCoverCommand { get; }
        public string TerminalId => _terminalId;

        #endregion

        #region Costructors

        public TerminalInfoPageViewModel(TerminalInfo terminalInfo)
        {
            _accounterManager = AppManager.Instance.GetManager<IAccountManager>();
            // OnCoverChanged applies incoming items without comparing them to _terminalId.
            _accounterManager.TermianlCoverChanged += OnCoverChanged;
            this.TerminalModel = terminalInfo.Model;
            this.TerminalInfo = terminalInfo.TerminalDisplayName;
            this.OrganizationInfo = terminalInfo.OrganizationDisplayName;
            _terminalId = terminalInfo.Id;
            // LoadCover is async void and is not awaited, so the constructor returns before the
            // covers arrive. Until then SmallCoverData and _originalCoverData are null.
            LoadCover(terminalInfo.FileToken);

            ChangeCoverCommand = new ButtonCommand(OnChangeCoverCommand);
        }
        public override void Dispose()
        {
            _accounterManager.TermianlCoverChanged -= OnCoverChanged;
            base.Dispose();
        }
        /// <summary>
        /// Fetches the small cover (true) and then the original (false), one after the other. For
        /// example, if both return zero bytes, the small cover becomes the default avatar and the
        /// original becomes that same array.
        /// </summary>
        private async void LoadCover(string fileToken)
        {
            this.SmallCoverData = await _accounterManager.GetCoverImageAsync(fileToken, true);
            if (!this.SmallCoverData.Any())
            {
                SmallCoverData = LoadImageHelper.LoadDefaultTerminalAvatar();
            }
            // If a cover event arrives while a fetch is pending, whichever of the handler and this
            // method assigns last decides the value.
            _originalCoverData = await _accounterManager.GetCoverImageAsync(fileToken, false);
            if (!_originalCoverData.Any())
            {
                _originalCoverData = SmallCoverData;
            }
        }
        #endregion
        #region Row Command
        private void OnChangeCoverCommand(object obj)
        {
            // Passes the terminal id with the image, and the returned task is not awaited.
            AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IAlterTerminalImageViewModel>(new AlterTerminalImageViewModel(_originalCoverData, _terminalId));
        }

        private void OnCoverChanged(object sender, TerminalCoverIamgeChangedArgs args)
        {
            if (args.Items == null || !args.Items.Any())
            {
                return;
            }

            foreach (var item in args.Items)
            {
                switch (item.IamgeType)
                {
                    case CoverIamgeType.Small:
                        {
                            // Set directly here, without the main dispatcher that
                            // TeminalImageViewModel uses for the same update.
                            this.SmallCoverData = item.ImageData;
                            break;
                        }
                    case CoverIamgeType.Original:
                        {
                            _originalCoverData = item.ImageData;
                            break;
                        }
                }
            }
        }
        #endregion
    }

}
