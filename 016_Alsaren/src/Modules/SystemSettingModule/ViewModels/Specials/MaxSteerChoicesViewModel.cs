/*
 * Max steer choice setting that reuses NeedRestartChoicesViewModel's restart confirmation
 * unchanged.
 */
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class MaxSteerChoicesViewModel : NeedRestartChoicesViewModel
    {
        public MaxSteerChoicesViewModel(string name)
            : base(name)
        {


        }
    }
}
