/*
 * Subclasses DMException so it can be caught on its own; each constructor passes its arguments
 * unchanged to the matching base constructor.
 */
namespace Alsaren.DataManager
{
    public class DMMemoryCrashException : DMException
    {
        public DMMemoryCrashException(ApiError apiError, params object[] arguments)
            : base(apiError, arguments)
        {
        }

        public DMMemoryCrashException(string message)
            : base(message)
        {
        }
    }
}
