/*
 * Starts and ends ECG recording, exposes heart cycle intervals as a list, and checks whether ECG
 * is open.
 */
using System.Collections.Generic;
using Alsaren.DataManager.Data;

namespace Alsaren.Models.Base.Visuals
{
    public interface IEcgRecordAssistant
    {
        IList<TimeInterval> HeartCycleIntervals { get; }

        void StartRecord();

        void EndRecord();

        bool IsEcgOpen();
    }
}
