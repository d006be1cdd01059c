/*
 * Modal page that hosts the registration tabs and exposes the selected tab's submit command as its
 * own. The tab list depends on the UI language. The selected index picks the tab and is pushed to
 * the register account manager, and a successful registration reported by the manager closes the
 * page.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Account;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount
{
    internal class RegisterAccountPageViewModel : ModalPageViewModel, IRegisterAccountViewModel
    {
        private readonly IRegisterAccountManager _registerAccountManager;

        private int _selectedRegistCategory;
        private ButtonCommand _submitCommand;

        public IEnumerable<RegisterBaseViewModel> RegisterTabItems { get; private set; }

        public ButtonCommand SubmitCommand
        {
            get { return _submitCommand; }
            private set
            {
                _submitCommand = value;
                OnPropertyChanged(() => SubmitCommand);
            }
        }
        public RegisterAccountPageViewModel()
        {
            _registerAccountManager = AppManager.Instance.GetManager<IRegisterAccountManager>();
            // The page closes whenever the manager raises RegisterSuccessful.
            _registerAccountManager.RegisterSuccessful += OnRegisterSuccessful;
            _selectedRegistCategory = 0;
            // Only the Chinese UI gets the phone tab, at index 0, with email at index 1. Any other
            // language gets just the email tab at index 0, marked IsForeign.
            if (TranslateHelper.CurrentLanguage == "Chinese")
            {
                RegisterTabItems = new List<RegisterBaseViewModel>
                {
                    new PhoneRegisterViewModel
                    {
                        Description = "PhoneRegist",
                        IsForeign = false
                    },
                    new EmailRegisterViewModel
                    {
                        Description = "EmailRegist",
                        IsForeign = false
                    }
                };
            }
            else
            {
                RegisterTabItems =new List<RegisterBaseViewModel>
                {
                    new EmailRegisterViewModel
                    {
                        Description = "EmailRegist",
                        IsForeign = true
                    }
                };
            }
            
            // Called after the tabs exist, since it indexes RegisterTabItems. The constructor sets
            // the field, not the property, so the manager's CurrentRegistCategory is not written
            // here.
            SetSubmitCommand();
        }

        public int SelectedRegistCategory
        {
            get { return _selectedRegistCategory; }
            set
            {
                if (_selectedRegistCategory != value)
                {
                    _selectedRegistCategory = value;
                    OnPropertyChanged("SelectedRegistCategory");
                    SetSubmitCommand();
                    // The raw index is cast, so the value follows tab position: index 0 is the
                    // phone tab in Chinese but the email tab in other languages.
                    _registerAccountManager.CurrentRegistCategory = (CurrentRegistCategory)_selectedRegistCategory;
                }
            }
        }

        private void SetSubmitCommand()
        {
            // An out-of-range index gives null, which leaves the previous SubmitCommand in place.
            var item = RegisterTabItems.ElementAtOrDefault(SelectedRegistCategory);
            if (item != null)
            {
                SubmitCommand = item.SubmitCommand;
            }
        }

        private void OnRegisterSuccessful(object sender, CurrentRegisterAccount currentRegisterAccount)
        {
            OnClosedRequest();
        }
    }
}
