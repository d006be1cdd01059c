/*
 * Registration channel in use: a mobile number or an email.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Account
{
    public enum CurrentRegistCategory
    {
        Mobile,

        Email,
    }
}
