/*
 * CBI mode capability: a settable AutoSave switch with read-only interval and step, a settable
 * previous tissue IMode, start and elapsed timing values, a started flag, and ResetCBI, which
 * takes a new start time.
 */
using System;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes
{
    public interface ICBI
    {
        Boolean AutoSave { get; set; }
        Int32 AutoSaveInterval { get; }
        Int32 AutoSaveStep { get; }
        IMode PreviousTissue { get; set; }
        Double CBIStartAcqTime { get; }
        Double CBIStartTime { get; }
        Double CBITime { get; }
        Boolean CBIStarted { get; set; }
        void ResetCBI(Double cbiStartTime);
    }
}
