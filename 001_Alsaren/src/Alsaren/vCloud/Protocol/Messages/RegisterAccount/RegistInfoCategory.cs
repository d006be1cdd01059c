namespace Alsaren.vCloud.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// FromPhone is 0, so an unset category reads as FromPhone.
    /// </summary>
    public enum RegistInfoCategory
    {
        FromPhone,
        FromEmail,
    }
}
