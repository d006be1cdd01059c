/*
 * Whether a filter run fetches the latest records or more records.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public enum FilterExecuteAction
    {
        SearchLatestRecords,

        SearchMoreRecords,
    }
}
