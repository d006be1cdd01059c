using System.ComponentModel;
using Alsaren.Infrastructure;

namespace Alsaren.Services.SystemServices
{
    public enum DiagnosticStatus
    {
        [Description("DiagnosticStatus_Healthy")]
        Healthy = 0,
        [Description("DiagnosticStatus_Warning")]
        Warning = 1,
        [Description("DiagnosticStatus_Alarm")]
        Alarm = 2,
        // name the status bar gives the level between healthy and alarm (shown yellow)
        Info = Warning,
    }
}
