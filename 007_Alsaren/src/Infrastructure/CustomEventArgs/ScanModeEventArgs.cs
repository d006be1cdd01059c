/*
 * Event data carrying one SingleScanModeEnum value, which stays writable after construction
 * through its public setter.
 */
using System;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    public class ScanModeEventArgs : EventArgs
    {
        public ScanModeEventArgs(SingleScanModeEnum currentScanMode)
        {
            CurrentScanMode = currentScanMode;
        }

        public SingleScanModeEnum CurrentScanMode { get; set; }
    }
}
