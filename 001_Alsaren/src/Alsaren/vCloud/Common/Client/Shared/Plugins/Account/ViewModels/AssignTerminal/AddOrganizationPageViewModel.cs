/*
 * Collects a name and description for a new organization in a modal page and hands them to the
 * AddNewTerminalViewModel that opened it. Each property setter re-evaluates SubmitCommand, so
 * submitting is enabled only while both fields are non-empty. On submit, the parent's name check
 * runs first and its description check second, and the first failing check shows a hint and leaves
 * the page open. Only when both pass is an OrganizationInfo built, passed to AddNewOrganization,
 * and the inherited submit handling run.
 */
using System.ComponentModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    public class AddOrganizationPageViewModel : ModalPageViewModel
    {
        /// <summary>
        /// Parent view model that supplies both duplicate checks and receives the new organization;
        /// it is set once in the constructor.
        /// </summary>
        private readonly AddNewTerminalViewModel _addNewTerminalViewModel;
        private string _organizationName;
        private string _organizationDescription;

        public string OrganizationName
        {
            get { return _organizationName; }
            set
            {
                if (_organizationName == value)
                {
                    return;
                }

                _organizationName = value;
                OnPropertyChanged("OrganizationName");
                // Raising CanExecuteChanged makes a bound submit button re-query
                // CanSubmitExecuted, so typing the first character of a name after the description
                // is filled enables it.
                SubmitCommand.OnCanExecuteChanged();
            }
        }

        public string OrganizationDescription
        {
            get { return _organizationDescription; }
            set
            {
                if (_organizationDescription == value)
                {
                    return;
                }
                _organizationDescription = value;
                OnPropertyChanged("OrganizationDescription");
                SubmitCommand.OnCanExecuteChanged();
            }
        }

        public AddOrganizationPageViewModel(AddNewTerminalViewModel addNewTerminalViewModel)
        {
            _addNewTerminalViewModel = addNewTerminalViewModel;
            // The setters call SubmitCommand, so it is created here with CanSubmitExecuted as its
            // guard.
            SubmitCommand = new ButtonCommand(OnExecuteSubmitCommand, "Submit", CanSubmitExecuted);
        }

        private bool CanSubmitExecuted(object o)
        {
            // Null and "" both disable submit, while whitespace such as " " counts as filled.
            return !string.IsNullOrEmpty(_organizationName) && !string.IsNullOrEmpty(_organizationDescription);
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            // A false result shows the ExistOrganizationName hint key and returns without adding,
            // so the modal stays open with the user's input.
            if (!_addNewTerminalViewModel.CheckOrganizationName(OrganizationName))
            {
                uiManager.ShowHintMessage("ExistOrganizationName");
                return;
            }

            if (!_addNewTerminalViewModel.CheckOrganizationDescription(OrganizationDescription))
            {
                uiManager.ShowHintMessage("ExistOrganizationDescription");
                return;
            }

            var org = new OrganizationInfo()
            {
                OrganizationName = this.OrganizationName,
                Description = this.OrganizationDescription
            };
            _addNewTerminalViewModel.AddNewOrganization(org);
            // The inherited submit behaviour runs last, after the parent already holds the new
            // organization.
            base.OnExecuteSubmitCommand(o);
        }
    }
}
