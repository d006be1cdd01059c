/*
 * Wraps an assigned-terminals filter model for binding. Scalar properties pass straight through to
 * the filter and raise a notification only when the value differs. The organization and terminal
 * option lists follow the filter's change events: option view models are removed and added on the
 * main dispatcher and matched by Id. A change to any option's IsSelected rebuilds a
 * semicolon-joined summary of the selected descriptions and recomputes the matching select-all
 * flag. The select-all setters push their value to every option while a shared flag suppresses the
 * per-option rebuilds, then rebuild once; Dispose detaches from the filter only for
 * personal-computer logins.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    public class AssignedTerminalsFilterViewModel : ViewModel
    {
        private readonly IPlatformManager _platformManager;
        private string _selectedOrganizations;
        private string _selectedTerminals;
        private bool _selectAllTerminals;
        private bool _selectAllOrganizations;
        /// <summary>
        /// While false, SetSelectedOrganizations and SetSelectedTerminals do nothing; the
        /// select-all setters clear it while toggling every option and restore it before a single
        /// rebuild.
        /// </summary>
        private bool _raiseOptionPropertyChanged;

        /// <summary>
        /// Backing model for every pass-through property and source of the option-change events
        /// subscribed in the constructor.
        /// </summary>
        protected IAssignedTerminalsFilter Filter { get; }

        public string Keyword
        {
            get => Filter.Keyword;
            set
            {
                if (Filter.Keyword != value)
                {
                    Filter.Keyword = value;
                    OnPropertyChanged(() => Keyword);
                }
            }
        }

        public int StartIndex
        {
            get => Filter.StartIndex;
            set
            {
                if (Filter.StartIndex != value)
                {
                    Filter.StartIndex = value;
                    OnPropertyChanged(() => StartIndex);
                }
            }
        }

        public DateTime StartTime
        {
            get => Filter.StartTime;
            set
            {
                if (Filter.StartTime != value)
                {
                    Filter.StartTime = value;
                    OnPropertyChanged(() => StartTime);
                }
            }
        }

        public DateTime EndTime
        {
            get => Filter.EndTime;
            set
            {
                if (Filter.EndTime != value)
                {
                    Filter.EndTime = value;
                    OnPropertyChanged(() => EndTime);
                }
            }
        }

        public ObservableCollection<OrganizationOptionViewModel> OrganizationOptions { get; }

        /// <summary>
        /// Set only by SetSelectedOrganizations; e.g. with options "A", "B", "C" and only A and C
        /// selected, it reads "A;C".
        /// </summary>
        public string SelectedOrganizations
        {
            get => _selectedOrganizations;
            private set
            {
                _selectedOrganizations = value;
                OnPropertyChanged(() => SelectedOrganizations);
            }
        }

        public ObservableCollection<TerminalOptionViewModel> TerminalOptions { get; }

        public string SelectedTerminals
        {
            get => _selectedTerminals;
            set
            {
                _selectedTerminals = value;
                OnPropertyChanged(() => SelectedTerminals);
            }
        }

        public ButtonCommand ResetCommand { get; }

        public ICommand CloseFilterCommand { get; }

        public bool SelectAllTerminals
        {
            get => _selectAllTerminals;
            set
            {
                if (_selectAllTerminals != value)
                {
                    // Without suppression, each option's IsSelected change would rebuild the
                    // summary and recompute _selectAllTerminals from a partly updated list
                    // mid-loop.
                    _raiseOptionPropertyChanged = false;
                    _selectAllTerminals = value;

                    foreach (var terminalOptionViewModel in TerminalOptions)
                    {
                        terminalOptionViewModel.IsSelected = value;
                    }

                    OnPropertyChanged(() => SelectAllTerminals);
                    _raiseOptionPropertyChanged = true;
                    // Single rebuild after the flag is restored; with an empty TerminalOptions,
                    // All returns true, so the flag ends up true whatever value was set.
                    SetSelectedTerminals();
                }
            }
        }

        public bool SelectAllOrganizations
        {
            get => _selectAllOrganizations;
            set
            {
                if (_selectAllOrganizations != value)
                {
                    _raiseOptionPropertyChanged = false;
                    _selectAllOrganizations = value;

                    foreach (var organizationOptionViewModel in OrganizationOptions)
                    {
                        organizationOptionViewModel.IsSelected = value;
                    }
                    OnPropertyChanged(() => SelectAllOrganizations);
                    _raiseOptionPropertyChanged = true;
                    SetSelectedOrganizations();
                    // The terminal summary and its select-all flag are rebuilt as well, although
                    // only organization options were toggled.
                    SetSelectedTerminals();
                }
            }
        }

        public AssignedTerminalsFilterViewModel(IAssignedTerminalsFilter filter)
        {
            // Set before the handlers are attached and Reset is called, so option events raised
            // during Reset rebuild the summaries.
            _raiseOptionPropertyChanged = true;
            Filter = filter;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            ResetCommand = new ButtonCommand(OnExecuteResetCommand, "Reset");

            CloseFilterCommand = new RelayCommand(() =>
            {
                IsVisible = false;
            });
            OrganizationOptions = new ObservableCollection<OrganizationOptionViewModel>();
            TerminalOptions = new ObservableCollection<TerminalOptionViewModel>();
            Filter.OrganizationOptionsChanged += OnOrganizationOptionsChanged;
            Filter.TerminalOptionsChanged += OnTerminalOptionsChanged;

            // Called after the subscriptions so option changes raised by Reset reach the handlers
            // above.
            filter.Reset();
        }

        /// <summary>
        /// Filter.Reset bypasses the property setters, so notifications for the four pass-through
        /// properties are raised by hand; options and summaries change only through the filter's
        /// option events.
        /// </summary>
        protected virtual void OnExecuteResetCommand(object o)
        {
            Filter.Reset();
            OnPropertyChanged(() => Keyword);
            OnPropertyChanged(() => StartTime);
            OnPropertyChanged(() => EndTime);
            OnPropertyChanged(() => StartIndex);
        }

        /// <summary>
        /// Applies an option delta, removals first and then additions, each run through the main
        /// dispatcher because TerminalOptions is a bound collection. Items match by Id, so removing
        /// an unknown Id is ignored and adding an existing Id is skipped.
        /// </summary>
        private void OnTerminalOptionsChanged(object sender, CollectionChangedArgs<TerminalOption> args)
        {
            if (args.RemovedItems != null)
            {
                foreach (var item in args.RemovedItems)
                {   // remove removed items
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        var findItem = TerminalOptions.FirstOrDefault(x => x.Id == item.Id);
                        if (findItem != null)
                        {
                            // Detach before removing so the dropped view model can no longer
                            // trigger SetSelectedTerminals.
                            findItem.PropertyChanged -= TerminalPropertyChanged;
                            TerminalOptions.Remove(findItem);
                        }
                    });
                }
            }

            if (args.AddedItems != null)
            {
                foreach (var item in args.AddedItems)
                {   // add new items
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        if (TerminalOptions.FirstOrDefault(x => x.Id == item.Id) == null)
                        {
                            var vm = new TerminalOptionViewModel(item);
                            // New view models start with IsSelected true (the OptionViewModel
                            // default), so additions count as selected in the rebuilt summary.
                            vm.PropertyChanged += TerminalPropertyChanged;
                            TerminalOptions.Add(vm);
                        }
                    });
                }
            }

            // Rebuilds the summary once for the whole batch rather than once per item.
            SetSelectedTerminals();
        }

        /// <summary>
        /// Same delta procedure as OnTerminalOptionsChanged, but for organization options; only the
        /// organization summary is rebuilt afterwards.
        /// </summary>
        private void OnOrganizationOptionsChanged(object sender, CollectionChangedArgs<OrgainzationOption> args)
        {
            if (args.RemovedItems != null)
            {
                foreach (var item in args.RemovedItems)
                {   // remove removed items
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        var findItem = OrganizationOptions.FirstOrDefault(x => x.Id == item.Id);
                        if (findItem != null)
                        {
                            findItem.PropertyChanged -= OrganizationPropertyChanged;
                            OrganizationOptions.Remove(findItem);
                        }
                    });
                }
            }

            if (args.AddedItems != null)
            {
                foreach (var item in args.AddedItems)
                {   // add new items
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        if (OrganizationOptions.FirstOrDefault(x => x.Id == item.Id) == null)
                        {
                            var vm = new OrganizationOptionViewModel(item);
                            vm.PropertyChanged += OrganizationPropertyChanged;
                            OrganizationOptions.Add(vm);
                        }
                    });
                }
            }

            SetSelectedOrganizations();
        }

        /// <summary>
        /// Only IsSelected changes matter here; other notifications from the option are ignored.
        /// </summary>
        private void OrganizationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OrganizationOptionViewModel.IsSelected))
            {
                SetSelectedOrganizations();
            }
        }

        /// <summary>
        /// Joins the Descriptions of selected options in collection order, e.g. X selected, Y not,
        /// Z selected gives "X;Z"; none selected gives an empty string. The select-all backing
        /// field is written directly so the setter's loop over every option does not run, and then
        /// its notification is raised.
        /// </summary>
        private void SetSelectedOrganizations()
        {
            if (_raiseOptionPropertyChanged)
            {
                var s = from o in OrganizationOptions
                        where o.IsSelected
                        select o.Description;

                SelectedOrganizations = string.Join(";", s);

                _selectAllOrganizations = OrganizationOptions.All(o => o.IsSelected);
                OnPropertyChanged(() => SelectAllOrganizations);
            }
        }

        /// <summary>
        /// Terminal counterpart of SetSelectedOrganizations; writes _selectAllTerminals directly to
        /// bypass the setter's propagation loop.
        /// </summary>
        private void SetSelectedTerminals()
        {
            if (_raiseOptionPropertyChanged)
            {
                var s = from o in TerminalOptions
                        where o.IsSelected
                        select o.Description;

                SelectedTerminals = string.Join(";", s);

                _selectAllTerminals = TerminalOptions.All(t => t.IsSelected);
                OnPropertyChanged(() => SelectAllTerminals);
            }
        }

        /// <summary>
        /// Only IsSelected changes trigger a rebuild.
        /// </summary>
        private void TerminalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TerminalOptionViewModel.IsSelected))
            {
                SetSelectedTerminals();
            }
        }

        /// <summary>
        /// Handlers are detached only for a PersonalComputer login source; otherwise the filter
        /// keeps its references to this view model.
        /// </summary>
        public override void Dispose()
        {
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                // unsubscribe events
                Filter.OrganizationOptionsChanged -= OnOrganizationOptionsChanged;
                Filter.TerminalOptionsChanged -= OnTerminalOptionsChanged;
            }
        }
    }
}
