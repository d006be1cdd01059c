/*
 * Flags enum with None as zero and a single Revert bit of value 2.
 */
using System;
using System.Windows;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    [Flags]
    public enum BoolToRowSpanEnums
    {
        None=0,
        Revert=2
    }
}
