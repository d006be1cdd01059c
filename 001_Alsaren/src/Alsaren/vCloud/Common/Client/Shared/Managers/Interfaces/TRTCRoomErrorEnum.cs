namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// What failed in a real-time talk room; the error code comes as the event's sender.
    /// </summary>
    public enum TRTCRoomErrorEnum
    {
        Enter,
    }
}
