/*
 * Settings tab with a single group, a UserManageViewModel, added by CreateParameters during
 * construction. Save, CheckValueIfChanged and InitializeParameters are overridden to work on that
 * group's user list instead of the parameter store. Each of them reads the group at
 * GroupViewModels[0].
 */
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Services.SystemServices.UserManage;


namespace Alsaren.Modules.SystemSettingModule.ViewModels.UserManage
{
    public class UsersSettingViewModel : ListPageViewModel
    {
        #region constants
        public const string GroupKeyUserManagement = "User";
        #endregion

        public ObservableCollection<User> OriginalUsers { get; private set; }
        
        public UsersSettingViewModel(string name, SystemSettingWindowViewModel parent)
            : base(name, parent)
        {
            CreateParameters();
        }

        /// <summary>
        /// Sealed because it is called from the constructor; it adds the only group.
        /// </summary>
        protected sealed override void CreateParameters()
        {
            UserManageViewModel userManageViewModel = new UserManageViewModel(GroupKeyUserManagement);
            GroupViewModels.Add(userManageViewModel);            

        }

        /// <summary>
        /// Writes the working user list to the repository and always reports success.
        /// </summary>
        public override bool Save()
        {
            Logger.WriteLineInfo("Saving tab : {0}", this.GetType().Name);
            ((UserManageViewModel)GroupViewModels[0]).SaveUsers();
            return true;
        }

        /// <summary>
        /// Reports a change only when the repository finds the working list different from its own.
        /// </summary>
        public override bool CheckValueIfChanged()
        {
            return SystemSettingManager.UserRepository.IsAvailableUsersUpdated(((UserManageViewModel)GroupViewModels[0]).AvailableUsers);
        }

        /// <summary>
        /// Reloads the users from the repository, dropping unsaved edits and resetting the add/edit
        /// form.
        /// </summary>
        public override void InitializeParameters()
        {
            var userManage = (UserManageViewModel) GroupViewModels[0];
            userManage.LoadUsers();
        }
    }
}
