/*
 * Represents one assigned terminal in the user's list, exposing its display texts, its creation
 * time and whether the current account created it. The constructor reads the account manager once:
 * IsCreator is set when the current account id equals the creator argument, and the remove command
 * is hidden for visitors. Removing raises RemoveTermianlEvent with true before awaiting
 * RemoveAssigedTerminalAsync, so the owning page can show a busy state, then reports success or
 * failure as a hint. The info command looks the terminal up by id in the account manager's current
 * list and opens its info page.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    public class MyTerminalItemViewModel : DeletedViewModel
    {
        private readonly IUIManager _uiManager;
        private readonly IAccountManager _accountManager;

        private string _terminalDisplayInfo;

        private string _organizationDisplayInfo;
        
        private string _terminalModel;
        private bool _isCreator;
        /// <summary>
        /// Raised with true just before the remove request starts, and MyTerminalPageViewModel
        /// copies the argument into its IsBusy.
        /// </summary>
        public event EventHandler<bool> RemoveTermianlEvent;

        /// <summary>
        /// 模组显示信息
        /// </summary>
        public string TerminalDisplayInfo
        {
            get { return _terminalDisplayInfo; }
            set
            {
                if (_terminalDisplayInfo == value)
                {
                    return;
                }
                _terminalDisplayInfo = value;
                OnPropertyChanged("TerminalDisplayInfo");
            }
        }

        public bool IsCreator
        {
            get { return _isCreator; }
            set
            {
                if (_isCreator == value)
                {
                    return;
                }
                _isCreator = value;
                OnPropertyChanged("IsCreator");
            }
        }

        /// <summary>
        /// 机构显示信息
        /// </summary>
        public string OrganizationDisplayInfo
        {
            get { return _organizationDisplayInfo; }
            set
            {
                if (_organizationDisplayInfo == value)
                {
                    return;
                }
                _organizationDisplayInfo = value;
                OnPropertyChanged("OrganizationDisplayInfo");
            }
        }

        /// <summary>
        /// Plain auto-property without change notification; it is the key used by both the remove
        /// request and the info lookup.
        /// </summary>
        public string TerminalId { get; set; }

        /// <summary>
        /// 模组类型
        /// </summary>
        public string TerminalModel
        {
            get { return _terminalModel; }
            set
            {
                if (_terminalModel == value)
                {
                    return;
                }
                _terminalModel = value;
                OnPropertyChanged("TerminalModel");
            }
        }

        /// <summary>
        /// 分配时间
        /// </summary>
        public DateTime CreateTime
        {
            get; set;
        }

        public ButtonCommand RemoverUserTerminalCommand { get; set; }

        public RelayCommand ShowTerminalInfoCommand { get; }

        public MyTerminalItemViewModel(string terminalId, string terminalDisplayInfo, string organizationDisplayInfo,string creator,DateTime time)
        {
            // Managers are fetched once, so later changes to CurrentAccountDetail or IsVisitor do
            // not update IsCreator or the command's visibility.
            this._uiManager = AppManager.Instance.GetManager<IUIManager>();
            this._accountManager = AppManager.Instance.GetManager<IAccountManager>();

            // Case-sensitive string equality, so a null creator never matches a non-null account
            // id and IsCreator stays false.
            if (_accountManager.CurrentAccountDetail.Id == creator)
            {
                IsCreator = true;
            }

            this.CreateTime = time;
            this.TerminalDisplayInfo = terminalDisplayInfo;
            this.TerminalId = terminalId;
            this.OrganizationDisplayInfo = organizationDisplayInfo;
            this.ShowTerminalInfoCommand = new RelayCommand(OnShowTerminalInfoCommand);
            // Visibility is fixed at construction; the handler checks IsVisitor again before doing
            // anything.
            this.RemoverUserTerminalCommand = new ButtonCommand(OnRemoverUserTerminal, "")
            { IsVisible = !_accountManager.IsVisitor };
        }
 
        private async void OnRemoverUserTerminal(object o)
        {
            try
            {
                if (_accountManager.IsVisitor)
                {
                    _uiManager.ShowHintMessage(TranslateHelper.Translate("NoAuthority"));
                    return;
                }
                RemoveTermianlEvent?.Invoke(this, true);
                var result = await _accountManager.RemoveAssigedTerminalAsync(this.TerminalId);
                // Every result other than AssignResult.Success shows the RemoveTerminalFail hint
                // key.
                if (result == AssignResult.Success)
                {
                    _uiManager.ShowHintMessage("RemoveTerminalSuccess");
                }
                else
                {
                    _uiManager.ShowHintMessage("RemoveTerminalFail");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, since an async void method has no
                // caller to receive it.
                Logger.WriteLineError($"{ex}");
            }
           
        }

        private void OnShowTerminalInfoCommand()
        {
            var myTermianls = _accountManager.Terminals;
            // First throws InvalidOperationException if no terminal with this id is in the list,
            // for example one removed after this item was built.
            _uiManager.ShowPageAsync<ITerminalInfoPageViewModel>(new TerminalInfoPageViewModel(myTermianls.First(x => x.Id == this.TerminalId)),false,false);
        }
        
    }
}
