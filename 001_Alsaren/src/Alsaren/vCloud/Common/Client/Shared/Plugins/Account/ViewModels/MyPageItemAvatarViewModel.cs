/*
 * Bindable avatar bytes and names for the top of the "My" page. Each setter raises a change only
 * for a different value. DetailCommand opens the alter-avatar page, seeded with the current
 * account's avatar token and the small avatar shown here.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// The account's avatar and names at the top of the mobile "My" page; its detail command
    /// opens the avatar page.
    /// </summary>
    public class MyPageItemAvatarViewModel : ViewModel
    {
        private byte[] _smallAvator;
        private string _name;
        private string _nickName;
        private string _fullName;

        public byte[] SmallAvator
        {
            get { return _smallAvator; }
            set
            {
                // This is a reference comparison, so assigning a new array with identical bytes
                // still notifies the view.
                if (_smallAvator != value)
                {
                    _smallAvator = value;
                    OnPropertyChanged(() => SmallAvator);
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }

        public string NickName
        {
            get { return _nickName; }
            set
            {
                if (_nickName != value)
                {
                    _nickName = value;
                    OnPropertyChanged(() => NickName);
                }
            }
        }

        public string FullName
        {
            get { return _fullName; }
            set
            {
                if (_fullName != value)
                {
                    _fullName = value;
                    OnPropertyChanged(() => FullName);
                }
            }
        }

        public ButtonCommand DetailCommand { get; }

        public MyPageItemAvatarViewModel()
        {
            // The command is built once, and every execution runs OnDetail.
            DetailCommand = new ButtonCommand(OnDetail);
        }

        /// <summary>
        /// The command parameter is not used; the page is seeded only from the account manager and
        /// this row's current avatar.
        /// </summary>
        private async void OnDetail(object obj)
        {
            // When no account detail is loaded, a null token is passed, while the small avatar
            // shown here is still handed over.
            var accountDetail = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IAlterAvatarPageViewModel>(
                new AlterAvatarPageViewMode(accountDetail?.AvatarImageToken, SmallAvator));
        }
    }
}
