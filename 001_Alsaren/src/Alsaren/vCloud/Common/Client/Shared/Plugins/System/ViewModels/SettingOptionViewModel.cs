/*
 * Base class for setting rows that each wrap one configuration parameter, along with plain string,
 * bool, int and long rows. Each row's Value reads and writes straight through to the parameter. A
 * real change notifies the view and then saves all user settings through the system manager, while
 * assigning the current value is ignored. The row's Description is the parameter's name, copied
 * once at construction.
 */
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public abstract class SettingOptionViewModel<T> : ViewModel, ISettingOptionViewModel where T : IParameter
    {
        protected T Parameter;

        protected SettingOptionViewModel(T parameter)
        {
            Parameter = parameter;
            // The null-conditional keeps a null parameter from throwing here, but every Value
            // accessor dereferences Parameter, so a null parameter fails as soon as a value is
            // read.
            Description = parameter?.Name;
        }

        /// <summary>
        /// This saves the complete user setting, not only this parameter, and runs once per changed
        /// value.
        /// </summary>
        protected void SaveValue()
        {
            var manager = AppManager.Instance.GetManager<ISystemManager>();
            manager.SaveUserSetting();
        }
    }

    public class StringOptionViewModel : SettingOptionViewModel<StringParameter>
    {
        public string Value
        {
            get { return this.Parameter.Value; }
            set
            {
                // String != compares contents, so assigning an equal string does not trigger a
                // save.
                if (this.Parameter.Value != value)
                {
                    this.Parameter.Value = value;
                    // The view is notified before the save, so it already shows the new value if
                    // the save throws.
                    this.OnPropertyChanged(() => this.Value);
                    this.SaveValue();
                }
            }
        }

        public StringOptionViewModel(StringParameter parameter) : base(parameter)
        {
        }
    }

    public class BoolOptionViewModel : SettingOptionViewModel<BoolParameter>
    {
        public bool Value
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

        public BoolOptionViewModel(BoolParameter parameter) : base(parameter)
        {
        }
    }

    public class IntOptionViewModel : SettingOptionViewModel<IntParameter>
    {
        public int Value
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

        public IntOptionViewModel(IntParameter parameter) : base(parameter)
        {
        }
    }

    public class LongOptionViewModel : SettingOptionViewModel<LongParameter>
    {
        public long Value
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

        public LongOptionViewModel(LongParameter parameter) : base(parameter)
        {
        }
    }
}
