/*
 * A choice list that replaces the hyphen with a space in the entry exactly equal to "Osaka-U" and
 * leaves every other entry unchanged.
 */
using System.Linq;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class EfwChoicesViewModel : ChoicesViewModel
    {
        public EfwChoicesViewModel(string name) :
            base(name, false)
        {
        }

        public override void UpdateValues(params string[] displayValues)
        {
            // Null input or a single value is ignored, which keeps the previous values. Two or
            // more values are passed on.
            if(displayValues != null && displayValues.Length > 1)
                base.UpdateValues((from displayValue in displayValues select "Osaka-U" == displayValue ? displayValue.Replace("-", " ") : displayValue).ToArray());
        }
    }
}
