/*
 * Language choice setting that reuses NeedRestartChoicesViewModel's restart confirmation
 * unchanged.
 */
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class LanguageChoicesViewModel : NeedRestartChoicesViewModel
    {
        public LanguageChoicesViewModel(string name)
            : base(name)
        {


        }
    }
}
