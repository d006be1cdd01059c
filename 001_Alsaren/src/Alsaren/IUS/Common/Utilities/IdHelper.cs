using System;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Creates unique ids, such as leaf ids, transfer tokens and local record ids.
    /// </summary>
    public static class IdHelper
    {
        public static T Generate<T>()
        {
            return (T)(object)Guid.NewGuid().ToString();
        }
    }
}
