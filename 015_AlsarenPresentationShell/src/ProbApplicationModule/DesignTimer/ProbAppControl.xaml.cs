/*
 * Design-time subclass of ProbAppFormViewModel with an empty constructor and nothing added.
 */
using Alsaren.Modules.ProbApplicationModule.View;

namespace Alsaren.Presentation.Shell.ProbApplicationModule.DesignTimer
{
    public class DesignProbAppFormViewModel : ProbAppFormViewModel
    {
        public DesignProbAppFormViewModel()
        {
        }
    }
}
