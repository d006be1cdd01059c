namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Whether a new version may be skipped or must be installed.
    /// </summary>
    public enum UpgradeTypeEnum
    {
        OptionalUpdate,
        ForcibleUpdate,
    }
}
