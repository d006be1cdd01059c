/*
 * Edits the remark, or alias, shown for one contact. The alias starts as the name passed in.
 * Applying it checks the length, asks the contacts manager to save it, and then closes the page on
 * success or shows a hint on failure.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class SetRemarkPageViewModel : BasePageViewModel, ISetRemarkPageViewModel
    {
        private readonly string _userId;
        private readonly IContactsManager _contactsManager;
        private string _aliasName;
        private readonly string _nickOrUserName;
        public ButtonCommand ApplyAliasNameCommand { get; }

        public string AliasName
        {
            get => _aliasName;
            set
            {
                if (_aliasName != value)
                {
                    _aliasName = value;
                    OnPropertyChanged(nameof(AliasName));
                }
            }
        }

        public SetRemarkPageViewModel(string userId, string name, string nickOrUserName)
        {
            _userId = userId;
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            ApplyAliasNameCommand = new ButtonCommand(OnApplyAliasNameCommandExecute, "", null) { Description = "OK", IsEnabled = true };
            AliasName = name;
            _nickOrUserName = nickOrUserName;
        }

        private async void OnApplyAliasNameCommandExecute(object obj)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            // An alias longer than 20 characters is rejected before any call: 20 characters pass,
            // 21 show the length hint. A null or empty alias passes.
            if (!CheckAliasNameLength())
            {
                uiManager.ShowHintMessage("RemarkNameLengthError");
                return;
            }
            // A blank alias sends the nickname or user name as the first value, while the alias
            // argument is passed exactly as typed.
            var result = await _contactsManager.SetContactRemarkName(_userId,
                string.IsNullOrWhiteSpace(AliasName) ? _nickOrUserName : AliasName, AliasName);

            if (result)
            {
                OnClosedRequest();
            }
            else
            {
                uiManager.ShowHintMessage("AlterRemarkFailed");
            }
        }
        private bool CheckAliasNameLength()
        {
            // Counts UTF-16 code units. A null alias makes the comparison false, so it passes.
            if (_aliasName?.Length > 20)
            {
                return false;
            }
            return true;
        }
    }
}
