/*
 * Read-only, indexable list over T with count, emptiness, membership and position lookup; none of
 * its members change the list.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Controls
{
    public interface INotificationList<T> : IEnumerable<T>
    {
        int Count
        {
            get;
        }

        T this[int index]
        {
            get;
        }

        bool IsEmpty
        {
            get;
        }

        bool Contains(T item);

        int IndexOf(T item);
    }
}
