using Alsaren.IUS.Common.Log;

namespace Alsaren.IUS.Common
{
    /// <summary>
    /// Process-wide settings written by CommonInitializer.Initialize.
    /// </summary>
    public class CommonParameters
    {
        public static string DataFolder { get; set; }
        public static LogEngine LogEngine { get; set; }
    }
}
