/*
 * Event arguments carrying a newly registered account's name and password as given, with no
 * encoding.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class CurrentRegisterAccount : EventArgs
    {
        public string AccountName { get; }
        public string Password { get; }
       
        public CurrentRegisterAccount( string accountName, string password)
        {
            this.AccountName = accountName;
            this.Password = password;
        }
    }
}
