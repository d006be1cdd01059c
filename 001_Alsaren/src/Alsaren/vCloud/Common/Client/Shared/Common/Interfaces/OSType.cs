namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Operating system kind.
    /// </summary>
    public enum OSType
    {
        Android,

        PC,

        // The Windows client's name for PC.
        Windows = PC,

        IOS
    }
}
