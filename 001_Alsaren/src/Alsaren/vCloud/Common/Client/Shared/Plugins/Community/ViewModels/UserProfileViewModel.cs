/*
 * Loads one user's profile from the server into phone, region, hospital, display name and avatar
 * items for display. The constructor and ClearDatas put every value into the same empty state, and
 * LoadContactFromServer then updates only the values that differ from what is shown. Region values
 * stored as joined ids are turned into readable names before display.
 */
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class UserProfileViewModel : ViewModel
    {
        private readonly IContactsManager _contactsManager;

        public ContactAvatarViewModel ContactAvatarViewModel { get; }

        public KeyValueItemViewModel Phone { get; }

        public KeyValueItemViewModel Region { get; }

        public KeyValueItemViewModel Hospital { get; }

        public UserProfileViewModel()
        {
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            ContactAvatarViewModel = new ContactAvatarViewModel();
            Phone = new KeyValueItemViewModel("Phone", string.Empty);
            Region = new KeyValueItemViewModel("Region", string.Empty);
            Hospital = new KeyValueItemViewModel("Hospital", string.Empty);
            // An empty byte array rather than null lets SequenceEqual compare against the avatar
            // on the first load.
            ContactAvatarViewModel.DisplayName = string.Empty;
            ContactAvatarViewModel.SmallAvatar = new byte[0];
        }

        /// <summary>
        /// 从服务端获取用户信息
        /// </summary>
        public async void LoadContactFromServer(string id)
        {
            UserDetail user = await this._contactsManager.GetUserDetailAsync(id);
            // A missing user leaves whatever is currently shown untouched.
            if (user == null)
            {
                return;
            }

            LocalUserAddress localUserAddress = user.LocalUserAddress;

            // Each value is assigned only when it differs from the one shown, so unchanged fields
            // are left alone.
            if (Phone.Value != localUserAddress.Phone)
            {
                Phone.Value = localUserAddress.Phone;
            }

            if (Region.Value != GetResionDisplayName(localUserAddress.Region))
            {
                Region.Value = GetResionDisplayName(localUserAddress.Region);
            }

            if (Hospital.Value != localUserAddress.Hospital)
            {
                Hospital.Value = localUserAddress.Hospital;
            }

            // An avatar with bytes replaces the shown one only when the bytes differ; an empty
            // avatar falls back to the default user avatar.
            if (localUserAddress.SmallAvatar.Any())
            {
                if (!ContactAvatarViewModel.SmallAvatar.SequenceEqual(localUserAddress.SmallAvatar))
                {
                    ContactAvatarViewModel.SmallAvatar = localUserAddress.SmallAvatar;
                }
            }
            else
            {
                ContactAvatarViewModel.SmallAvatar = LoadImageHelper.LoadDefaultUserAvatar();
            }


            if (ContactAvatarViewModel.DisplayName != localUserAddress.DisplayName)
            {
                ContactAvatarViewModel.DisplayName = localUserAddress.DisplayName;
            }
        }

        public void ClearDatas()
        {
            // Resets to the same empty state the constructor sets up.
            Phone.Value = string.Empty;
            Region.Value = string.Empty;
            Hospital.Value = string.Empty;
            ContactAvatarViewModel.DisplayName = string.Empty;
            ContactAvatarViewModel.SmallAvatar = new byte[0];
        }

        /// <summary>
        /// 通过ID获取地域名字
        /// </summary>
        /// <param name="region">拼接省市ID：530000|530500</param>
        /// <returns></returns>
        private string GetResionDisplayName(string region)
        {
            if (!string.IsNullOrEmpty(region) && region.Contains("|"))
            {
                string[] reSplit = region.Split(new string[] { "|" }, global::System.StringSplitOptions.None);
                if (reSplit.Length == 3)
                {
                    string communityId = reSplit[0];
                    string provinceId = reSplit[1];
                    string cityId = reSplit[2];

                    string communityName = RegionHelper.GetCountryName(communityId);
                    if (communityName == "中国" || communityName == "China")
                    {
                        string provinceName = RegionHelper.GetChinaProvinceName(provinceId);
                        string cityName = RegionHelper.GetChinaCityName(provinceId, cityId);
                        region = string.Format("{0}|{1}|{2}", communityName, provinceName, cityName);
                    }
                    else
                    {
                        string cityName = RegionHelper.GetOtherCountryCityName(communityId, cityId);
                        region = string.Format("{0}|{1}", communityName, cityName);
                    }
                }
            }

            return region;
        }
    }
}
