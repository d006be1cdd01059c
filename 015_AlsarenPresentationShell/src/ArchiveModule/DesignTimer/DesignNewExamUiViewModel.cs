/*
 * Parameterless subclass of NewExamUiViewModel that adds no state or behavior.
 */
using Alsaren.Modules.ArchiveModule.View.Patient;

namespace Alsaren.Presentation.Shell.ArchiveModule.DesignTimer
{
    public class DesignNewExamUiViewModel : NewExamUiViewModel
    {
        public DesignNewExamUiViewModel()
        {
        }
    }
}
