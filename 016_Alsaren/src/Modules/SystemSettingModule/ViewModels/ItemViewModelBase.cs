/*
 * A base for named setting items: it keeps a name that also becomes the initial Description,
 * raises a change notification only when Name is set to a different value, and gives subclasses
 * the system setting manager taken from the service locator.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;


namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    public abstract class ItemViewModelBase : ActivableViewModel
    {
        #region Fields
        private string _name;
        #endregion

        #region Property
        protected ISystemSettingManager SystemSettingManager { get; set; }

        #endregion

        #region Constructors
        protected ItemViewModelBase(string name)
        {
            _name = name;
            Description = name;
            // This base constructor runs before any subclass constructor body, so subclasses
            // already see the manager set when their own code runs.
            if (SystemSettingManager == null)
            {
                SystemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            }

        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        #endregion
    }
}
