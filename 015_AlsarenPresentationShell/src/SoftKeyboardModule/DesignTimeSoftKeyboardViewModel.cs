/*
 * Design-time soft keyboard view model whose IsActive is already true after construction.
 */
using Alsaren.Modules.SoftKeyboardModule.View;

namespace Alsaren.Presentation.Shell.SoftKeyboardModule
{
    public class DesignTimeSoftKeyboardViewModel : SoftKeyboardViewModel
    {
        public DesignTimeSoftKeyboardViewModel()
        {
            IsActive = true;
        }
    }
}
