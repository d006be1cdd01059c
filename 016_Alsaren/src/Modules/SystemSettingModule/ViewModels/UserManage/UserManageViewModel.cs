/*
 * Edits a working copy of the user list from SystemSettingManager.UserRepository. LoadUsers copies
 * every repository user into AvailableUsers, and the delete and edit commands act only on that
 * copy. SaveUsers copies the list back only when the repository reports a difference.
 * NeedAddTempUser is the add/edit form; it reaches AvailableUsers through this object as its
 * parent, so both work on the same collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.SystemServices.UserManage;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.UserManage
{
    public class UserManageViewModel : GroupViewModel
    {
        #region fields
        private ObservableCollection<User> _availableUsers;
        private User _currentUser;
        /// <summary>
        /// Repository captured once in the constructor; LoadUsers and SaveUsers both use this
        /// reference.
        /// </summary>
        private UserRepository _userRepository;
        #endregion

        #region properties
        public ButtonCommand DeleteUser { get; private set; }
        public ButtonCommand EditUser { get; private set; }

        /// <summary>
        /// Shared add/edit form for a single user, created in add mode.
        /// </summary>
        public UserViewModel NeedAddTempUser { get; private set; }
        
        public User CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                if (_currentUser != value)
                {
                    _currentUser = value;
                    RaisePropertyChanged(() => CurrentUser);
                }
                return;
            }
        }

        public ObservableCollection<User> AvailableUsers
        {
            get
            {
                return _availableUsers;
            }
            set
            {
                _availableUsers = value;
                RaisePropertyChanged(() => AvailableUsers);
            }
        }
        /// <summary>
        /// Set by the edit command, which raises the change notification by hand because this is an
        /// auto-property.
        /// </summary>
        public User SelectedUser { get; set; }
        #endregion

        public UserManageViewModel(string name)
            : base(name)
        {
            _userRepository = SystemSettingManager.UserRepository;
            // The form must exist before LoadUsers runs, because LoadUsers executes the form's
            // Cancel command.
            NeedAddTempUser = new UserViewModel("AddUser",this, true);

            LoadUsers();

            DeleteUser = new ButtonCommand("Delete", OnDeleteUserExecuted);
            EditUser = new ButtonCommand("Edit", OnEditUserExecuted);  
        }

        void RemoveUser(User user)
        {
            if (SystemSettingManager == null)
            {
                throw new NullReferenceException("SystemSettingManager");
            }

            AvailableUsers.Remove(user);
        }

        /// <summary>
        /// Removes the user only when it is in the working list, then cancels the form so it
        /// returns to a blank add state.
        /// </summary>
        void OnDeleteUserExecuted(object user)
        {
            User currentUser = user as User;
            if (user != null && AvailableUsers.Contains(currentUser))
            {
                RemoveUser(currentUser);
                NeedAddTempUser.Cancel.Execute(null);
            }
        }

        /// <summary>
        /// A user from the list is copied into the form, which switches it to edit mode;
        /// SelectedUser takes the cast argument.
        /// </summary>
        void OnEditUserExecuted(object user)
        {
            User currentUser = user as User;
            if (user != null && AvailableUsers.Contains(currentUser))
            {
                NeedAddTempUser.LoadUpdateUser(currentUser);
            }

            SelectedUser = currentUser;
            RaisePropertyChanged(() => SelectedUser); 
        }

        /// <summary>
        /// Resets the form, replaces AvailableUsers with a new collection (which raises its change
        /// notification), and fills it with field-by-field copies. Because they are copies, edits
        /// never touch the repository's objects until SaveUsers runs. CurrentUser becomes the copy
        /// whose name matches the last logged-in user, or null when no copy matches.
        /// </summary>
        public void LoadUsers()
        {            
            if (SystemSettingManager == null)
            {
                throw new NullReferenceException("SystemSettingManager");
            }

            NeedAddTempUser.Cancel.Execute(null);          

            AvailableUsers = new ObservableCollection<User>();
            foreach (var item in _userRepository.AvailableUsers)
            {
                AvailableUsers.Add(new User()
                {
                    UserName = item.UserName,
                    Password = item.Password,
                    Authority = item.Authority,
                    IsAutoLogin = item.IsAutoLogin
                });
            }

            CurrentUser = AvailableUsers.FirstOrDefault(x => x.UserName == _userRepository.LastLoginUser.UserName);
        }

        /// <summary>
        /// When the repository reports the working list as changed, its list is cleared and
        /// refilled with fresh copies of every working user, in the same order; otherwise nothing
        /// is written.
        /// </summary>
        public void SaveUsers()
        {
            if (_userRepository.IsAvailableUsersUpdated(AvailableUsers))
            {
                _userRepository.AvailableUsers.Clear();
                foreach (var item in AvailableUsers)
                {
                    _userRepository.AvailableUsers.Add(new User()
                    {
                        UserName = item.UserName,
                        Password = item.Password,
                        Authority = item.Authority,
                        IsAutoLogin = item.IsAutoLogin
                    });
                }
            }
        }
    }
}
