using System.ComponentModel;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Description values are the short labels for the source of the gestational age.
    /// </summary>
    public enum GestationalAgeOrigin
    {
        [Description("GA")]
        None,
        [Description("LMP")]
        LMP,
        [Description("BBT")]
        BBT,
        [Description("Avg.US")]
        AverageUS,

        // Written for the build: the names the worksheet and OB graph views (016) give these origins.
        [Description("GA")]
        GA = None,
        [Description("Avg.US")]
        Avg_US = AverageUS,
        [Description("Avg.US")]
        US = AverageUS
    }
}
