using Alsaren.Modules.ProbApplicationModule.View;
using Alsaren.Modules.ProbApplicationModule.View.V2;

namespace Alsaren.Presentation.Shell.ProbApplicationModule.DesignTimer
{
    /// <summary>
    /// Design-time subclass; its constructor never calls Initialize.
    /// </summary>
    public class DesignProbAppFormViewModel : ProbAppFormViewModel
    {
        public DesignProbAppFormViewModel()
        {
        }
    }
}
