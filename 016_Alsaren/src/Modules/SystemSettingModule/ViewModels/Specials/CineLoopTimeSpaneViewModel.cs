/*
 * A settings group wrapping one range parameter, created with the given parameter name and the
 * argument 5. It also has an IsDisplayShort flag that is fixed at construction.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class CineLoopTimeSpaneViewModel:GroupViewModel
    {
        public RangeViewModel Parameter { get; private set; }
        public bool IsDisplayShort { get; private set; }
        public CineLoopTimeSpaneViewModel(string name,string parameterName, bool isShort = false) : base(name)
        {
            Parameter = new RangeViewModel(parameterName, 5);
            IsDisplayShort = isShort;
        }
    }
}
