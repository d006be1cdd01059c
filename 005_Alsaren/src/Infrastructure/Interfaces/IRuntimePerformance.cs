/*
 * Declares timing collection per named section, each kept as a list of doubles, with report
 * generation, reset and an auto-test run.
 */
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Interfaces
{
	public interface IRuntimePerformance
	{
		void Report(string section, double intervalsInMs, bool isTimeInterval = true);
		string GenerateReport();
		void Reset();
		List<double> GetOrCreate(string section);

		double Time1 { get; set; }
		string[] GetSections();

		void RunAutoTest();
	}
}
