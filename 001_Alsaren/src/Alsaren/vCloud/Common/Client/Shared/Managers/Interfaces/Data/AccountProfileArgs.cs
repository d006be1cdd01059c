/*
 * Holds one AccountProfile for a handler; it does not derive from EventArgs.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class AccountProfileArgs
    {
        public AccountProfile Profile { get; }

        public AccountProfileArgs(AccountProfile profile)
        {
            Profile = profile;
        }
    }
}
