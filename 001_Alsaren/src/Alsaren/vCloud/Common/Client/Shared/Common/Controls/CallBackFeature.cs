using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Controls
{
    /// <summary>
    /// The kinds of change a NotificationList reports to its callback.
    /// </summary>
    [Flags]
    public enum CallBackFeature
    {
        AddedItems = 1,

        RemovedItems = 2,
    }
}
