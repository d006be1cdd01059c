/*
 * Registration results numbered 0 to 5 by order, so the default value is DuplicateAccountName.
 */
namespace Alsaren.vCloud.Protocol.Messages.Login
{
    public enum RegistStatus
    {
        DuplicateAccountName,
        DuplicatePhone,
        AccountIsAvailable,
        SubmitSuccessAndWatingForAccept,
        RegistAccountFailed,
        ConnectFail
    }
}
