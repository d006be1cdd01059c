/*
 * Event data carrying a SingleScanModeEnum value; CurrentScanMode can still be set after
 * construction.
 */
using System;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Infrastructure.CustomEventArgs {
    public class ScanModeEventArgs : EventArgs {
        public SingleScanModeEnum CurrentScanMode { get; set; }

        public ScanModeEventArgs(SingleScanModeEnum currentScanMode) {
            this.CurrentScanMode = currentScanMode;
        }
    }
}
