/*
 * A ChoicesViewModel subtype that adds no behavior and passes false to the base for every
 * instance.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class WideChoicesViewModel : ChoicesViewModel
    {
        public WideChoicesViewModel(string name)
            : base(name, false)
        {
        }
    }
}
