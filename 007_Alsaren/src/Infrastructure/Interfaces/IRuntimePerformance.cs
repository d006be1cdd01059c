/*
 * Records per-section timings in milliseconds and turns them into a string report.
 */
namespace Alsaren.Infrastructure.Interfaces
{
    public interface IRuntimePerformance
    {
        void Report(string section, double intervalsInMs);
        string GenerateReport();
        void Reset();
        void RunAutoTest();
    }
}
