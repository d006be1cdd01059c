/*
 * Selectable filter choice with a fixed id and description; only IsSelected can change.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IFilterOption
    {
        string Id
        {
            get;
        }

        bool IsSelected
        {
            get;
            set;
        }

        string Description
        {
            get;
        }
    }
}
