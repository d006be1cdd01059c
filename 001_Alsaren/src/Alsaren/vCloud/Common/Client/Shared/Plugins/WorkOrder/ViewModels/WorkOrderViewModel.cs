/*
 * Modal form for creating or editing one work order. Every field property reads and writes the
 * wrapped order directly, so the form edits that object in place; a null argument makes a fresh
 * order and marks it new. Choosing an organization stores its id on the order and starts an async
 * reload of that organization's doctors, exam packages and terminals, which then picks the
 * terminal and doctor defaults. Checking or unchecking a package option updates the order through
 * an event handler. Submit requires a last name, then calls create or update on the manager and
 * closes with a Submit result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Protocol.Infrastructures;


namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    class WorkOrderViewModel : ModalPageViewModel
    {
        private readonly IWorkOrderManager _workOrderManager;

        private readonly IAccountManager _accountManager;

        /// <summary>
        /// Fixed at construction and true only when no order was passed; it chooses CreateAsync
        /// over UpdateAsync in Submit.
        /// </summary>
        private readonly bool _isNew;

        #region Properties

        private readonly Managers.Interfaces.Data.WorkOrder _workOrder;
        private OrganizationInfo _selectedOrganization;
        private TerminalInfo _selectedTerminal;
        private LocalUserAddress _selectedDoctor;

        public string PatientId
        {
            get => _workOrder.IdentityCardId;
            set
            {
                if (_workOrder.IdentityCardId != value)
                {
                    _workOrder.IdentityCardId = value;
                    OnPropertyChanged(() => PatientId);
                }
            }
        }

        public string FirstName
        {
            get => _workOrder.FirstName;
            set
            {
                if (_workOrder.FirstName != value)
                {
                    _workOrder.FirstName = value;
                    OnPropertyChanged(() => FirstName);
                }
            }
        }

        public string LastName
        {
            get => _workOrder.LastName;
            set
            {
                if (_workOrder.LastName != value)
                {
                    _workOrder.LastName = value;
                    OnPropertyChanged(() => LastName);
                }
            }
        }


        public DateTime Birthday
        {
            // A MinValue birthday, as on a fresh order, is shown as today, while the stored value
            // stays MinValue until the setter writes a date.
            get => _workOrder.Birthday == DateTime.MinValue
                ? DateTime.Today
                : _workOrder.Birthday;
            set
            {
                if (_workOrder.Birthday != value)
                {
                    _workOrder.Birthday = value;
                    OnPropertyChanged(() => Birthday);

                    // Age counts whole 365-day blocks, e.g. 3,660 days since the birthday gives
                    // 10; it is computed only here, so it stays 0 until Birthday is set through
                    // this setter.
                    Age = (DateTime.Today - Birthday).Days / 365;
                    OnPropertyChanged(() => Age);
                }
            }
        }

        public int Age { get; private set; }

        /// <summary>
        /// A new three-item list is built on each read, with Unassigned first.
        /// </summary>
        public IReadOnlyList<GenderType> GenderTypes => new List<GenderType>
        {
            GenderType.Unassigned,
            GenderType.Female,
            GenderType.Male,
        };

        /// <summary>
        /// gender identity of patient
        /// </summary>
        public GenderType GenderType
        {
            get => _workOrder.GenderType;
            set
            {
                if (_workOrder.GenderType != value)
                {
                    _workOrder.GenderType = value;
                    OnPropertyChanged(() => GenderType);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show first name].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show first name]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFirstName { get; }
        public IReadOnlyList<OrganizationInfo> Organizations { get; }
        public IList<ExamPackageOptionViewModel> Packages { get; set; }

        public OrganizationInfo SelectedOrganization
        {
            get => _selectedOrganization;
            set
            {
                if (_selectedOrganization != value)
                {
                    _selectedOrganization = value;

                    // A null choice keeps the order's previous OrganizationId and loads nothing;
                    // only a non-null choice updates the order and starts the reload.
                    if (_selectedOrganization != null)
                    {
                        _workOrder.OrganizationId = _selectedOrganization.Id;
                        // The load is async void and not awaited, so the setter returns before
                        // doctors, packages and terminals change.
                        LoadAvailableDataByOrganizationId(_selectedOrganization.Id);
                    }
                    OnPropertyChanged(() => SelectedOrganization);
                }
            }
        }


        public IReadOnlyList<TerminalInfo> Terminals { get; set; } 


        public TerminalInfo SelectedTerminal
        {
            get => _selectedTerminal;
            set
            {
                if (_selectedTerminal != value)
                {
                    _selectedTerminal = value;

                    if (_selectedTerminal != null)
                    {
                        _workOrder.TerminalId = _selectedTerminal.Id;
                        // The description is stored along with the id because the record list
                        // builds its origin text from TerminalDesc.
                        _workOrder.TerminalDesc = _selectedTerminal.Description;
                    }

                    OnPropertyChanged(() => SelectedTerminal);
                }
            }
        }

        public IReadOnlyList<LocalUserAddress> Doctors { get; set; }

        public LocalUserAddress SelectedDoctor
        {
            get => _selectedDoctor;
            set
            {
                if (_selectedDoctor != value)
                {
                    _selectedDoctor = value;
                    if (_selectedDoctor != null)
                    {
                        _workOrder.DoctorId = _selectedDoctor.Id;
                    }
                    OnPropertyChanged(() => SelectedDoctor);
                }
            }
        }

        public MedicalHistoriesViewModel MedicalHistories { get; }

        #endregion

        /// <summary>
        /// _workOrder must be set before SelectedOrganization is assigned, because that setter
        /// writes into it and starts the load. The organization is the order's own if it is in the
        /// account's list, otherwise the first one; with an empty list it stays null and nothing
        /// loads.
        /// </summary>
        public WorkOrderViewModel(Managers.Interfaces.Data.WorkOrder workOrder = null)
        {
            Packages = new List<ExamPackageOptionViewModel>();
            _workOrderManager = AppManager.Instance.GetManager<IWorkOrderManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            Organizations = _accountManager.Organizations.ToList();

            var language = AppManager.Instance.GetManager<ISystemManager>().GetValue<string>("Language");
            // Read once here, unlike the record row's name, so a language change does not affect a
            // form that is already open.
            ShowFirstName = string.Compare("English", language, StringComparison.OrdinalIgnoreCase) == 0;

            if (workOrder == null)
            {
                workOrder = new Managers.Interfaces.Data.WorkOrder();

                _isNew = true;
            }
            _workOrder = workOrder;
            SelectedOrganization = Organizations.FirstOrDefault(x => x.Id == _workOrder.OrganizationId)
                                   ?? Organizations.FirstOrDefault();

            MedicalHistories = new MedicalHistoriesViewModel(_workOrder);
        }

        /// <summary>
        /// Runs in this order: doctors, then packages, then terminals, then the default selections.
        /// Old package options are unhooked before being replaced, so toggling a discarded option
        /// can't change the order.
        /// </summary>
        private async void LoadAvailableDataByOrganizationId(string orgId)
        {
            try
            {
                IsBusy = true;
                var vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                var doctors = await vCloudClientManager.WorkOrderSystem.GetAvailableDoctors(orgId);
                Doctors = doctors.ToList();
                OnPropertyChanged(() => Doctors);

                var examPacks =  await vCloudClientManager.WorkOrderSystem.GetAvailableExamPackagesAsync(orgId);
                var newPackages = new List<ExamPackageOptionViewModel>();
                foreach (var item in Packages)
                {
                    item.IsSelectedChanged -= OnPackageOptionIsSelectedChanged;
                }
                foreach (var package in examPacks)
                {
                    // An option starts checked when the order already holds a package with the
                    // same Id; IsSelected is set in the initializer before the handler is
                    // attached, so this does not call AddPackage.
                    ExamPackageOptionViewModel vm = new ExamPackageOptionViewModel(package)
                    {
                        IsSelected = _workOrder.Packages.Any(x => x.Id == package.Id)
                    };
                    vm.IsSelectedChanged += OnPackageOptionIsSelectedChanged;
                    newPackages.Add(vm);
                }

                Packages = newPackages;
                OnPropertyChanged(() => Packages);

                // Terminals come from the account manager's list filtered by the selected
                // organization, not from a server call.
                Terminals = _accountManager.Terminals.Where(x => x.OrganizationId == SelectedOrganization.Id).ToList();
                OnPropertyChanged(() => Terminals);

                // Keeps the order's terminal if it belongs to this organization, otherwise takes
                // the first one; switching organizations therefore replaces a terminal from the
                // old one.
                SelectedTerminal = Terminals.FirstOrDefault(x => x.Id == _workOrder.TerminalId)
                                   ?? Terminals.FirstOrDefault();

                SelectedDoctor = Doctors.FirstOrDefault(x => x.Id == _workOrder.DoctorId) ?? Doctors.FirstOrDefault();

                // The selection setters skip writing when given null, so with no terminals or
                // doctors the order's ids are cleared here rather than keeping values from the
                // previous organization.
                if (SelectedTerminal == null)
                {
                    _workOrder.TerminalId = null;
                    _workOrder.TerminalDesc = null;
                }
                if (SelectedDoctor == null)
                {
                    _workOrder.DoctorId = null;
                }

            }
            catch (Exception e)
            {
                Logger.WriteLineError($"LoadAvailableExamPackage with organiztion id {orgId}, ex: {e}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A checked option adds its package to the order and an unchecked one removes it by Id;
        /// senders that are not package options are ignored.
        /// </summary>
        private void OnPackageOptionIsSelectedChanged(object sender, Managers.Interfaces.Data.ExamPackage examPackage)
        {
            ExamPackageOptionViewModel vm = sender as ExamPackageOptionViewModel;
            if (vm != null)
            {
                if (vm.IsSelected)
                {
                    _workOrder.AddPackage(examPackage);
                }
                else
                {
                    _workOrder.RemovePackage(examPackage.Id);
                }
            }
        }

        /// <summary>
        /// Only LastName is checked; when it is empty a hint is shown and nothing is sent.
        /// </summary>
        protected override void OnExecuteSubmitCommand(object o)
        {
            if (string.IsNullOrEmpty(LastName))
            {
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                uiManager.ShowHintMessage("PatientNameRequired");

                return;
            }

            Submit();
        }

        /// <summary>
        /// On success it sets Result and asks for the page to close; on failure it only logs, so
        /// the page stays open with the entered data. Being async void, OnExecuteSubmitCommand
        /// returns before the save finishes.
        /// </summary>
        private async void Submit()
        {
            try
            {
                IsBusy = true;

                if (_isNew)
                {
                    await _workOrderManager.CreateAsync(_workOrder);
                }
                else
                {
                    await _workOrderManager.UpdateAsync(_workOrder);
                }


                Result = ModalPageResult.Submit;

                OnClosedRequest();
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"CreateOrUpateWorkOrder ex: {exception}");
            }
            finally
            {
                IsBusy = false;
            }
        }

       
    }
}
