/*
 * Parameterless ImportWindowViewModel subclass that feeds its base a new ArchivePanelViewModel
 * with a null host and a null second argument.
 */
using Alsaren.Modules.ArchiveModule.View.Import;
using Alsaren.Modules.ArchiveModule.View.Archive;

namespace Alsaren.Presentation.Shell.ArchiveModule.DesignTimer
{
    public class DesignImportWindowViewModel:ImportWindowViewModel
    {
        public DesignImportWindowViewModel():base(new ArchivePanelViewModel(null),null)
        {
        }

    }
}
