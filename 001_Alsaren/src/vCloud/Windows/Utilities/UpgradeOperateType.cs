/*
 * Kinds of upgrade operation: adding or removing.
 */
namespace vCloud.Windows.Utilities
{
    public enum UpgradeOperateType
    {
        Add,
        Remove
    }
}
