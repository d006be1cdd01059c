/*
 * Registers an archive provider that adds nothing to ArchiveProviderBase except setting its Name
 * to "WorkOrder" and its Id to 20 in the constructor, so other code can recognise it by either
 * value.
 */
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;

namespace Alsaren.Modules.Remote.View.ViewModels
{
    internal class WorkOrderArchiveProvider : ArchiveProviderBase
    {
        public WorkOrderArchiveProvider()
        {
            this.Name = "WorkOrder";
            this.Id = 20;
        }
    }
}
