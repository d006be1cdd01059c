/*
 * Serializable record of a saved login: account id and name, password, remember and auto-login
 * flags, owning process id and login time. Only the encoded password is a data member. Callers
 * read and write the plain form through AccountPassord, which runs EncryptHelper on each access.
 */
using System;
using System.Runtime.Serialization;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    [DataContract]
    public class AccountProfile
    {
        [DataMember]
        public string AccountId { get; private set; }
        [DataMember]
        public string AccountName { get; private set; }
        /// <summary>
        /// Private, so the encoded form is reachable only through AccountPassord. It is still a
        /// DataMember, so the encoded text is what gets serialized.
        /// </summary>
        [DataMember]
        private string Password { get; set; }

        [IgnoreDataMember]
        public string AccountPassord
        {
            get
            {
                return EncryptHelper.Decode(Password);
            }
            set
            {
                var encodePassword = EncryptHelper.Encode(value);
                this.Password = encodePassword;
            }
        }

        [DataMember]
        public bool IsRememberPassword { get; set; }
        [DataMember]
        public bool AutoLogin { get; set; }
        [DataMember]
        public int ProcessId { get; set; }
        [DataMember] public DateTime LoginTime { get; set; }


        /// <summary>
        /// Sets the password through AccountPassord so that it is stored encoded. LoginTime is
        /// stamped with the local clock at construction.
        /// </summary>
        public AccountProfile(int processId, string accountId, string accountName, string password, bool isRememberPassword, bool autoLogin)
        {
            ProcessId = processId;
            AccountId = accountId;
            AccountName = accountName;
            AccountPassord = password;
            IsRememberPassword = isRememberPassword;
            AutoLogin = autoLogin;
            LoginTime = DateTime.Now;
        }
    }
}
