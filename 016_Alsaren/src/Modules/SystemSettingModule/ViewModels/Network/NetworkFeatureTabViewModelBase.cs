/*
 * Base for a network settings tab. The constructor records the owning page, creates the group list
 * and then calls the abstract CreateParameters. Subclasses add their groups there through
 * AddGroupViewModelItem, which raises a GroupViewModelItems change after each add.
 */
using System.Linq.Expressions;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    public abstract class NetworkFeatureTabViewModelBase : NamedViewModelBase
    {
        #region Field

        private readonly NotificationList<GroupViewModel> _groupViewModelItems;

        #endregion Field

        #region Property

        public NetworkSettingsViewModel Owner { get; private set; }

        public NotificationList<GroupViewModel> GroupViewModelItems {
            // Every read constructs a new NotificationList from the backing list, so two reads
            // never return the same list object.
            get { return new NotificationList<GroupViewModel>(_groupViewModelItems); }
        }

        #endregion Property

        #region Constructor
        protected NetworkFeatureTabViewModelBase(string name,NetworkSettingsViewModel parent)
            : base(name)
        {
            Owner = parent;
            _groupViewModelItems = new NotificationList<GroupViewModel>();
            // The group list must already exist here because subclasses add to it from
            // CreateParameters, and this call runs before any derived constructor body.
            CreateParameters();
        }

        #endregion Constructor

        #region Method

        #region Protected Method

        protected abstract void CreateParameters();

        protected virtual void AddGroupViewModelItem(GroupViewModel item)
        {
            _groupViewModelItems.Add(item);
            RaisePropertyChanged(() => GroupViewModelItems);
        }

        #endregion Protected Method
        #endregion Method
    }
}
