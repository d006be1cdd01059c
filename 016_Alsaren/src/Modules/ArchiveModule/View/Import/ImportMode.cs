/*
 * Internal choice between importing whole patients or individual exams.
 */
using System.Windows;

using Alsaren.Infrastructure.Utilities;

using Alsaren.Modules.ClipboardModule;

namespace Alsaren.Modules.ArchiveModule.View.Import
{
    internal enum ImportMode
    {
        Patients,
        Exams
    }
}
