using Alsaren.IUS.Common.Log;

namespace Alsaren.IUS.Common
{
    /// <summary>
    /// Process-wide settings written by CommonInitializer.Initialize and not set anywhere else.
    /// </summary>
    internal class CommonParameters
    {
        public static string DataFolder { get; set; }
        public static LogEngine LogEngine { get; set; }
    }
}
