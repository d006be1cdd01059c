/*
 * Takes the current exam and offers a StartScan event and a ScanBlocked event with its own
 * arguments.
 */
using System;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Models.Base.Visuals
{
    public interface IExamExecutor
    {
        void SetCurrentExam(IExamInfo exam);
        event EventHandler StartScan;
        event EventHandler<ScanBlockedEventArgs> ScanBlocked;
    }
}
