namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A real-time talk room of the platform's RTC engine, as the live play manager makes one.
    /// </summary>
    public interface IRtcRoom
    {
    }
}
