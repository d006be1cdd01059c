/*
 * Raises StartScan and ScanBlocked events and accepts the current IExamInfo through
 * SetCurrentExam.
 */
using System;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Models.Base.Visuals
{
	public interface IExamExecutor
	{
		event EventHandler StartScan;

		event EventHandler<ScanBlockedEventArgs> ScanBlocked;

		void SetCurrentExam(IExamInfo exam);
	}
}
