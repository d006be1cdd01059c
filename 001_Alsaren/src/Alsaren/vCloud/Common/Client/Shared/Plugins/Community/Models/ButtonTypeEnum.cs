/*
 * Button kinds Add and Delete, pinned explicitly to 0 and 1.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Models
{
    public enum ButtonTypeEnum
    {
        Add = 0,
        Delete = 1
    }
}
