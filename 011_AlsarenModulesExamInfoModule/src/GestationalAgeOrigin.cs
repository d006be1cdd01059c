/*
 * Sources of a gestational age. Each value carries a Description attribute that holds its short
 * display label.
 */
using System.ComponentModel;

namespace Alsaren.Modules.ExamInfoModule
{
    public enum GestationalAgeOrigin
    {
        [Description("GA")]
        None,
        [Description("LMP")]
        LMP,
        [Description("BBT")]
        BBT,
        [Description("Avg.US")]
        AverageUS
    }
}
