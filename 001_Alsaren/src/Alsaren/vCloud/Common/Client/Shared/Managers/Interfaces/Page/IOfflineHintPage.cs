/*
 * Internal contract for pages that carry a settable offline-hint flag.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page
{
    interface IOfflineHintPage
    {
        bool ShowOfflineHint { get; set; }
    }
}
