/*
 * Parameterless subclasses of the worksheet view models. Design_OBInfoVM supplies a new
 * WorkSheetViewModel to satisfy its base constructor.
 */
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.DesignTimer
{
    internal class Design_WorkSheetWindowVM : WorkSheetWindowVM
    {
        public Design_WorkSheetWindowVM()
        {
        }
    }
    internal class Design_WorkSheetViewModel : WorkSheetViewModel
    {
        public Design_WorkSheetViewModel() { }
    }

    internal class Design_OBInfoVM : OBInfoVM
    {
        public Design_OBInfoVM()
            : base(new WorkSheetViewModel())
        {
        }


    }
}
