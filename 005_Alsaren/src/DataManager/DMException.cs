/*
 * Defines the data manager exception, built either from a message string or from an ApiError code
 * plus arguments.
 */
using System;

namespace Alsaren.DataManager
{
    /// <summary>
    /// DM Exception.
    /// </summary>
    public class DMException : Exception
    {
        public DMException(ApiError apiError, params object[] arguments)
        {
        }
        public DMException(string message)
            : base(message)
        {
        }
    }
}
