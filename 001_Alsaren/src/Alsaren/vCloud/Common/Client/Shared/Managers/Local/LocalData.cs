/*
 * Keeps saved login profiles grouped by server address. AccountProfileConfig holds one
 * AccountProfileItem per server, and each item holds the profiles of the accounts used with that
 * server plus the one used last. Every public call first finds the item whose ServerAddress equals
 * the current ISystemManager.ServerAddress, so reads, updates and removals only touch the profiles
 * of the server that is configured now. A password is kept only when the remember-password flag is
 * set; otherwise an empty string is stored in its place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    [DataContract]
    public class AccountProfileConfig : IFileStorage
    {
        /// <summary>
        /// Serialized even though it is private. It holds at most one entry per server address as
        /// long as entries are added only through AddOrUpate, which adds one only when no match
        /// exists.
        /// </summary>
        [DataMember]
        private List<AccountProfileItem> AccountProfileItems { get; set; }

        /// <summary>
        /// Returns null when no entry matches the current server address, for example before the
        /// first login to a new server.
        /// </summary>
        [IgnoreDataMember]
        public AccountProfileItem AccountProfileItem
        {
            get
            {
                var systemManager = AppManager.Instance.GetManager<ISystemManager>();
                return AccountProfileItems.FirstOrDefault(m => m.ServerAddress == systemManager.ServerAddress);
            }
        }

        [IgnoreDataMember]
        public string Id => "LoginProfile.prof";

        public AccountProfileConfig()
        {
            AccountProfileItems = new List<AccountProfileItem>();
        }

        /// <summary>
        /// When the current server has no entry, this creates one whose first profile is also its
        /// last-login profile; otherwise it hands off to that entry. With rememberPassword false,
        /// both branches store an empty string instead of the password.
        /// </summary>
        public void AddOrUpate(int processId, string accountId, string accountName, string password, bool rememberPassword, bool autoLogin)
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            AccountProfileItem item = AccountProfileItems?.FirstOrDefault(m => m.ServerAddress == systemManager.ServerAddress);
            if (item == null)
            {
                var profile = new AccountProfile(processId, accountId, accountName, rememberPassword ? password : string.Empty, rememberPassword, autoLogin);
                var accountProfileItem = new AccountProfileItem(systemManager.ServerAddress, profile);
                AccountProfileItems?.Add(accountProfileItem);
            }
            else
            {
                item.AddOrUpate(processId, accountId, accountName, rememberPassword ? password : string.Empty, rememberPassword, autoLogin);
            }
        }

        /// <summary>
        /// Does nothing when the current server has no entry.
        /// </summary>
        public void Remove(string accountId)
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            AccountProfileItem item = AccountProfileItems.FirstOrDefault(m => m.ServerAddress == systemManager.ServerAddress);
            item?.Remove(accountId);
        }
    }

    [DataContract]
    public class AccountProfileItem
    {
        public AccountProfileItem(string serverAddress, AccountProfile profileOfLastLogin)
        {
            ServerAddress = serverAddress;
            ProfileOfLastLogin = profileOfLastLogin;

            Profiles = new List<AccountProfile>
            {
                ProfileOfLastLogin
            };
        }

        [DataMember]
        public string ServerAddress { get; private set; }

        [DataMember]
        public List<AccountProfile> Profiles { get; private set; }

        [DataMember]
        public AccountProfile ProfileOfLastLogin { get; private set; }

        /// <summary>
        /// Matches on AccountId. A new account is appended; a known one gets its password, process
        /// id, flags and LoginTime refreshed, while its AccountName is left as stored. Either way
        /// it becomes ProfileOfLastLogin.
        /// </summary>
        public void AddOrUpate(int processId, string accountId, string accountName, string password, bool rememberPassword, bool autoLogin)
        {
            var profile = Profiles.FirstOrDefault(x => x.AccountId == accountId);
            if (profile == null)
            {
                profile = new AccountProfile(processId, accountId, accountName, rememberPassword ? password : string.Empty, rememberPassword, autoLogin);
                Profiles.Add(profile);
            }
            else
            {
                if (rememberPassword)
                {
                    profile.AccountPassord = password;
                }
                else
                {
                    profile.AccountPassord = string.Empty;
                }
                profile.ProcessId = processId;
                profile.IsRememberPassword = rememberPassword;
                profile.AutoLogin = autoLogin;
                profile.LoginTime = DateTime.Now;
            }

            ProfileOfLastLogin = profile;
        }

        /// <summary>
        /// Also clears ProfileOfLastLogin when it belongs to the removed account, even if that
        /// account was not found in Profiles.
        /// </summary>
        public void Remove(string accountId)
        {
            var item = Profiles.FirstOrDefault(x => x.AccountId == accountId);
            if (item != null)
            {
                Profiles.Remove(item);
            }

            if (accountId == ProfileOfLastLogin?.AccountId)
            {
                ProfileOfLastLogin = null;
            }
        }
    }
}
