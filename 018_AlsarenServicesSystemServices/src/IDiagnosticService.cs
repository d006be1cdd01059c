/*
 * Diagnostics contract: CPU and memory levels as DiagnosticStatus, an alarm text, and Pump
 * returning a PerformanceInfo sample.
 */
namespace Alsaren.Services.SystemServices
{
    public interface IDiagnosticService
    {
        string AlarmInfo { get; }
        DiagnosticStatus Cpu { get; }
        DiagnosticStatus Memory { get; }
        PerformanceInfo Pump();
    }

    public struct PerformanceInfo
    {
        public double CpuRatio;
        public double MemoryInM;
    }
}
