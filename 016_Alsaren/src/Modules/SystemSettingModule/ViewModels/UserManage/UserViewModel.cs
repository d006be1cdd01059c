/*
 * Form for adding a new user or editing an existing one in the parent's AvailableUsers. IsNewUser
 * selects the mode and the UserAction label. NeedAddUser holds the user being entered, and
 * Authorities offers "admin" and "user". Submit either adds a user after a name check or replaces
 * the matching entry; after a successful add or replace, and on Cancel, the form returns to a
 * blank user with "user" authority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.SystemServices.UserManage;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.UserManage
{
    public class UserViewModel : GroupViewModel
    {
        #region constants
        /// <summary>
        /// Position of "user" in the authority choices built in the constructor; 0 is "admin".
        /// </summary>
        public const int AuthorityIndex = 1;
        #endregion

        #region fields
        private bool _isNew;
        private User _needAddUser;
        private UserManageViewModel _parent;
        #endregion
        #region properties

        public string UserAction { get; set; }

        public ButtonCommand SubmitAddUser { get; private set; }
        public ButtonCommand Cancel { get; private set; }
        public ChoicesViewModel Authorities { get; private set; }

        /// <summary>
        /// Changing the mode also sets UserAction, to "AddNewUser" when true or "EditUser" when
        /// false, and raises both notifications.
        /// </summary>
        public bool IsNewUser 
        {
            get
            {
                return _isNew;
            }
            set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    RaisePropertyChanged(() => IsNewUser);
                    UserAction = _isNew ? "AddNewUser" : "EditUser";
                    RaisePropertyChanged(() => UserAction);

                }
            }
        }
        public User NeedAddUser 
        {
            get
            {
                return _needAddUser;
            }
            set
            {
                _needAddUser = value;
                RaisePropertyChanged(()=>NeedAddUser);
            }
        }

        /// <summary>
        /// Starts true and is recomputed only by CheckUserName.
        /// </summary>
        public bool IsUserNameValid
        {
            get { return _isUserNameValid; }
            private set
            {
                _isUserNameValid = value;
                RaisePropertyChanged(()=>IsUserNameValid);
            }
        }
        private bool _isUserNameValid = true;
        #endregion

        public UserViewModel(string name,UserManageViewModel parent, bool isNew=true)
            : base(name)
        {
            IsNewUser = isNew;
            _parent = parent;

            SubmitAddUser = new ButtonCommand("Enter", OnSubmitAddUserExecuted);
            Cancel = new ButtonCommand("Cancel", OnCancelExecuted);

            NeedAddUser = new User();
            string[] values = { "admin", "user" };
            Authorities = new ChoicesViewModel("Authorities", false);
            Authorities.UpdateValues(values);
            Authorities.UpdateValue("user", AuthorityIndex);
        }

        /// <summary>
        /// Switches to edit mode with a copy of the user's name, password and authority, so that
        /// the listed object stays unchanged until submit. The choice index is 0 for "admin" and 1
        /// for any other authority.
        /// </summary>
        public void LoadUpdateUser(User selUser)
        {
            IsNewUser = false;
            NeedAddUser = new User
                              {
                                  UserName = selUser.UserName,
                                  Password = selUser.Password,
                                  Authority = selUser.Authority
                              };
            Authorities.Index = (NeedAddUser.Authority == "admin")
                                    ? 0
                                    : 1; 

        }

        /// <summary>
        /// A name is valid only when it is non-empty and no listed user has exactly the same name
        /// (ordinal, case-sensitive string equality). With no NeedAddUser, the name is invalid.
        /// </summary>
        internal void CheckUserName()
        {
            if (NeedAddUser != null)
            {
                var exist = _parent.AvailableUsers.FirstOrDefault(x => x.UserName == NeedAddUser.UserName);
                IsUserNameValid = (!string.IsNullOrEmpty(NeedAddUser.UserName)) && (exist == null);
            }
            else
            {
                IsUserNameValid = false;
            }
        }

        /// <summary>
        /// The authority text is read from the selected choice, so Index 0 gives "admin". In add
        /// mode the user is appended only if the name passes CheckUserName. In edit mode the listed
        /// entry is found by user name, so the name acts as the key.
        /// </summary>
        void OnSubmitAddUserExecuted(object state)
        {
            NeedAddUser.Authority = Authorities.Values[Authorities.Index];
            if (_isNew)
            {
                CheckUserName();
                if (IsUserNameValid)
                {
                    AddUser(NeedAddUser);
                }
            }
            else
            {
                User selUser = _parent.AvailableUsers.First(x => x.UserName == NeedAddUser.UserName);
                UpdateUser(selUser);
            }
        }

        /// <summary>
        /// Returns the form to add mode with an empty user and "user" authority.
        /// </summary>
        void OnCancelExecuted(object para)
        {
            IsNewUser = true;
            NeedAddUser = new User();
            Authorities.UpdateValue("user", AuthorityIndex); 
        }

        /// <summary>
        /// Puts the edited copy at the old user's position, so list order is kept. The form then
        /// resets to add mode.
        /// </summary>
        void UpdateUser(User user)
        {
            if (user == null)
            {
                throw new NullReferenceException("user");
            }

            int index = _parent.AvailableUsers.IndexOf(user);
            if (index != -1)
            {
                _parent.AvailableUsers.Remove(user);
                _parent.AvailableUsers.Insert(index, NeedAddUser);
                NeedAddUser = new User();
                IsNewUser = true;
                Authorities.UpdateValue("user", AuthorityIndex); 
            }
        }

        /// <summary>
        /// Appends the form's own User object and gives the form a new one, so later typing does
        /// not change the added user. The mode is not changed, because adding happens only in add
        /// mode.
        /// </summary>
        void AddUser(User user)
        {
            if (user == null)
            {
                throw new NullReferenceException("user");
            }

            _parent.AvailableUsers.Add(user);
            NeedAddUser = new User();
            Authorities.UpdateValue("user", AuthorityIndex); 
        }
    }
}
