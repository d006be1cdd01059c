/*
 * Subclass of ArchivePanelViewModel that adds nothing and only passes the host through to the
 * base.
 */
using Alsaren.Modules.ArchiveModule.View.Archive;

namespace Alsaren.Presentation.Shell.ArchiveModule.DesignTimer
{
    public class DesignArchivePanelViewModel : ArchivePanelViewModel
    {
        public DesignArchivePanelViewModel(ArchiveWindowHost host)
            : base(host)
        {
        }
    }
}
