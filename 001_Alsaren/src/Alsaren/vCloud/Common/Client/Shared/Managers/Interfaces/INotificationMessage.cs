/*
 * Declares a notification that pairs a LocalMessage with the name of its chat table.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    interface INotificationMessage
    {
        LocalMessage LocalMessage { get; }

        string ChatTableName { get; }
    }
}
