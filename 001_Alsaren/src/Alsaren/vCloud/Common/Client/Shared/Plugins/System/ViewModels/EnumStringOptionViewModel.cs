/*
 * Presents a string parameter that must be one of the values in the parameter's Source. A real
 * change to Value is written into the parameter, announced to the view and saved to user settings
 * at once, while assigning the current value does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.ConfigModel.Parameters;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public class EnumStringOptionViewModel : SettingOptionViewModel<EnumStringParameter>
    {
        public string Value
        {
            get { return this.Parameter.Value; }
            set
            {
                if (this.Parameter.Value != value)
                {
                    this.Parameter.Value = value;
                    this.OnPropertyChanged(() => this.Value);
                    this.SaveValue();
                }
            }
        }

        public IReadOnlyList<string> Options
        {
            // A new list is built on every read, so each fetch reflects the current contents of
            // Source.
            get { return this.Parameter.Source.ToList(); }
        }

        public EnumStringOptionViewModel(EnumStringParameter parameter) : base(parameter)
        {
        }
    }
}
